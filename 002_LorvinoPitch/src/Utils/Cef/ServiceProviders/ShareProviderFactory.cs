/*
 * Opens share dialogs for the current document when the editor asks. Each method queues its dialog
 * onto the UI thread through ExecuteOnUIThreadAsync without awaiting it, then returns DummyTask
 * right away. The caller's task is therefore independent of when the dialog is shown or closed.
 */
using System.Threading.Tasks;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Cef.Generated;
using Lorvino.Pitch.Utils.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Enums;

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
    public class ShareProviderFactory : EditorServiceProviderBase, IShareProviderFactory
    {
        readonly ILorvinoShareFunctionality lorvinoShareFunctionality;
        readonly IPitchDialogDisplayer dialogDisplayer;

        public ShareProviderFactory(IPitchDialogDisplayer dialogDisplayer, ILorvinoShareFunctionality lorvinoShareFunctionality)
        {
            this.dialogDisplayer = dialogDisplayer;
            this.lorvinoShareFunctionality = lorvinoShareFunctionality;
        }

        public Task LaunchExternalAddCollaboratorsDialog()
        {
            // Not awaited, so any failure inside the UI-thread action is never reported through
            // the returned task.
            this.ExecuteOnUIThreadAsync(() =>
            {
                this.lorvinoShareFunctionality.ShareLorvinoInEditor(this.LorvinoDescriptor, ShareSection.AddCollaborators);
            });

            return DummyTask;
        }

        public Task LaunchExternalShareViaLinkDialog()
        {
            this.ExecuteOnUIThreadAsync(() =>
            {
                this.dialogDisplayer.ShowShareViaLinkInEditor(this.LorvinoDescriptor);
            });

            return DummyTask;
        }
    }
}
