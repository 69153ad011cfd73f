/*
 * Offers the same new-item entry and command as its base, but without a keyboard shortcut. The
 * base constructor first sets Control+N; clearing both values afterwards raises change
 * notifications, so ShortCutText becomes null.
 */
using Lorvino.Pitch.Interfaces.Menu;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using System.Windows.Input;

namespace Lorvino.Pitch.Models.Menu
{
    public class PitchNewLorvinoEditorMenuItem : PitchNewLorvinoMenuItem, IPitchNewLorvinoEditorMenuItem
    {
        public PitchNewLorvinoEditorMenuItem(
            INewLorvinoCreator newLorvinoCreator,
            ITranslationManager translationManager,
            IConnectionHealthChecker connectionHealthChecker,
            IDialogDisplayer dialogDisplayer,
            ISchedulerHelper schedulerHelper,
            ILocalizationManager localizationManager)
            : base(newLorvinoCreator, translationManager, connectionHealthChecker, dialogDisplayer, schedulerHelper, localizationManager)
        {
            ShortcutKey = null;
            ModifierKey = ModifierKeys.None;
        }
    }
}
