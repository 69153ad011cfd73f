/*
 * Builds the editor menu bar on the generated-items base class, and adds the injected File menu to
 * NativeMenus when the bar is constructed.
 */
using Lorvino.Pitch.Interfaces.Menu;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;


namespace Lorvino.Pitch.Models.Menu
{
    public class PitchEditorMenuBar : PitchMenuBarWithGeneratedItems, IPitchEditorMenuBar
    {
        public PitchEditorMenuBar(IPitchEditorFileMenu pitchEditorFileMenu, ISchedulerHelper schedulerHelper, ITranslationManager translationManager) : base(schedulerHelper, translationManager)
        {
            NativeMenus.Add(pitchEditorFileMenu);
        }
    }
}
