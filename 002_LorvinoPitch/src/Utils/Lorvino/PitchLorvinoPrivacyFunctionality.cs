/*
 * Shows the privacy settings dialog for a card and reports the action as always available. It can
 * show the dialog asynchronously in the main window or synchronously inside the editor. The editor
 * path first writes a Clicked structured log entry for the privacy popup, tagged with the
 * sharing-privacy feature, and then shows the dialog. The main-window path shows the dialog
 * without logging. The same logging instance is kept here and also passed to the base class.
 */
using System.Threading.Tasks;
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Extensions;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Lorvino;

namespace Lorvino.Pitch.Utils.Lorvino
{
    public class PitchLorvinoPrivacyFunctionality : LoggingFunctionalityBase, ILorvinoPrivacyFunctionality
    {
        private readonly IPitchDialogDisplayer dialogDisplayer;
        private readonly IStructuredLogging structuredLogging;

        public PitchLorvinoPrivacyFunctionality(
            IPitchDialogDisplayer dialogDisplayer,
            IStructuredLogging structuredLogging)
            : base(structuredLogging)
        {
            this.dialogDisplayer = dialogDisplayer;
            this.structuredLogging = structuredLogging;
        }

        /// <summary>
        /// Hard-coded true, so any caller checking availability will offer this action.
        /// </summary>
        public bool IsAvailable => true;

        public async Task PrivacySettingAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            await dialogDisplayer.ShowPitchPrivacyInMainWindowAsync(lorvinoDescriptor);
        }

        public void PrivacySettingInEditor(LorvinoDescriptor lorvinoDescriptor)
        {
            // Logging happens before the dialog opens, so the click is already recorded if showing
            // the dialog then throws.
            LogClicked(lorvinoDescriptor, false);
            dialogDisplayer.ShowPitchPrivacyInEditor(lorvinoDescriptor);
        }

        /// <summary>
        /// When fromContextMenu is true the trigger is recorded as the context menu, and when false as
        /// the main menu.
        /// </summary>
        private void LogClicked(LorvinoDescriptor lorvinoDescriptor, bool fromContextMenu)
        {
            // Builds one entry: action Clicked on the privacy popup, trigger chosen from the flag,
            // then detailed card info and ids from the same descriptor, and the sharing-privacy
            // feature tag.
            structuredLogging
                .CreateLogEntry(ActionLogFieldValues.Clicked, ObjectLogFieldValues.PrivacyIconPopup,
                    fromContextMenu ? TriggerLogFieldValues.ContextMenu : TriggerLogFieldValues.MainMenuUser)
                .WithDetailedLorvinoInfo(lorvinoDescriptor)
                .WithLorvinoIds(lorvinoDescriptor)
                .WithFeature(FeatureLogFieldValues.SharingPrivacy)
                .Log();
        }
    }
}
