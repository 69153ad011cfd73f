/*
 * Top-level file menu with a fixed Id, position 0 and a translated header, holding the new-item
 * entry as its only item.
 */
using Lorvino.Pitch.Interfaces.Menu;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace Lorvino.Pitch.Models.Menu
{
    public class PitchFileMenu : PitchMenu, IPitchFileMenu
    {
        internal const string MenuId = "fileMenu";
        internal const double MenuPosition = 0;

        public PitchFileMenu(IPitchNewLorvinoMenuItem newLorvinoMenuItem, ITranslationManager translationManager)
            : base(MenuId, translationManager.GetTranslation("FileMenu"), MenuPosition)
        {
            WritableMenuItems.Add(newLorvinoMenuItem);
        }
    }
}
