/*
 * Builds the editor's File menu: a translated header at position 0, holding the injected new-menu
 * item.
 */
using Lorvino.Pitch.Interfaces.Menu;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace Lorvino.Pitch.Models.Menu
{
    public class PitchEditorFileMenu : PitchMenu, IPitchEditorFileMenu
    {
        public PitchEditorFileMenu(IPitchNewLorvinoEditorMenuItem newLorvinoMenuItem, ITranslationManager translationManager)
            : base("fileMenu", translationManager.GetTranslation("FileMenu"), 0)
        {
            // Items go in through WritableMenuItems, since MenuItems only returns a read-only
            // view.
            WritableMenuItems.Add(newLorvinoMenuItem);
        }
    }
}
