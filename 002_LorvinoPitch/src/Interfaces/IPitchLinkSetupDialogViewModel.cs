/*
 * Share-via-link dialog that yields a ShareViaLinkDialogResult: InitializeAsync takes the
 * descriptor and the editor flag, LinkList holds the links shown, and Done closes it.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Lorvino;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchLinkSetupDialogViewModel : IDialogViewModelBaseWithResult<ShareViaLinkDialogResult>
    {
        LorvinoDescriptor LorvinoDescriptor { get; }

        Task InitializeAsync(LorvinoDescriptor lorvinoDescriptor, bool showInEditorWindow);

        string Title { get; }

        IPitchLinkListViewModel LinkList { get; }

        /// <summary>
        /// Closes the dialog.
        /// </summary>
        void Done();
    }
}
