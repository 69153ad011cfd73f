/*
 * Opens the share-via-link dialog for a card, preferring an editor window already open for it. If
 * one is open, that window is brought to the front and the dialog is shown inside it; otherwise
 * the dialog appears in the main window. A separate synchronous entry point always shows the
 * editor version of the dialog.
 */
using System.Threading.Tasks;
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Lorvino;

namespace Lorvino.Pitch.Utils.Lorvino
{
    public class PitchLorvinoShareViaLinkFunctionality : LoggingFunctionalityBase, ILorvinoShareViaLinkFunctionality
    {
        private readonly IChildWindowStatusMonitor childWindowStatusMonitor;
        private readonly IPitchLorvinoWindowManager pitchLorvinoWindowManager;
        private readonly IPitchDialogDisplayer dialogDisplayer;

        public PitchLorvinoShareViaLinkFunctionality(
            IPitchDialogDisplayer dialogDisplayer,
            IStructuredLogging structuredLogging,
            IChildWindowStatusMonitor childWindowStatusMonitor,
            IPitchLorvinoWindowManager pitchLorvinoWindowManager)
            : base(structuredLogging)
        {
            this.dialogDisplayer = dialogDisplayer;
            this.childWindowStatusMonitor = childWindowStatusMonitor;
            this.pitchLorvinoWindowManager = pitchLorvinoWindowManager;
        }

        /// <summary>
        /// Always true, so this action is offered for every card.
        /// </summary>
        public bool IsAvailable => true;

        public async Task ShareViaLinkAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            // The lookup by the descriptor's lid decides where the dialog appears; a null result
            // means no editor window is open for this card.
            var lorvinoWindow = pitchLorvinoWindowManager.GetLorvinoWindow(lorvinoDescriptor.Lid);
            if (lorvinoWindow != null)
            {
                // The window is brought forward first, so the editor dialog that follows is shown
                // in a window that is at the front.
                lorvinoWindow.BringToFront();
                await dialogDisplayer.ShowShareViaLinkInEditorAsync(lorvinoDescriptor);
            }
            else
            {
                await dialogDisplayer.ShowShareViaLinkDialogInMainWindowAsync(lorvinoDescriptor);
            }
        }

        public void ShareViaLinkInEditor(LorvinoDescriptor lorvinoDescriptor)
        {
            dialogDisplayer.ShowShareViaLinkInEditor(lorvinoDescriptor);
        }
    }
}
