/*
 * Disposable share-dialog view model that yields a ShareDialogResult. It is set up through
 * InitializeShareDialog with a descriptor and an editor-window flag. It exposes the collaborator
 * list, whether the app is offline and whether the dialog was closed from the keyboard.
 */
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using System;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchShareDialogViewModel : IDialogViewModelBaseWithResult<ShareDialogResult>, IDisposable
    {
        ICollaboratorListViewModel CollaboratorListViewModel { get; }

        void InitializeShareDialog(LorvinoDescriptor lorvinoDescriptor, bool showInEditorWindow);

        LorvinoDescriptor LorvinoDescriptor { get; set; }

        bool InitializingSharingDialog { get; set; }

        bool IsOffline { get; }

        ShareDialogUserAction DialogResult { get; }

        bool IsDialogClosedUsingTheKeyboard { get; }

        /// <summary>
        /// Builds the dialog's typed result from a user action, the same type that DialogResult
        /// holds.
        /// </summary>
        ShareDialogResult CreateNewResult(ShareDialogUserAction userAction);
    }
}
