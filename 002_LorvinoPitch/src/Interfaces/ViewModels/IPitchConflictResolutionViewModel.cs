/*
 * Conflict dialog view model. Initialize takes the descriptor, whether the dialog shows in a
 * lorvino dialog, and the XML and coedit session state to save. AcceptAndClose completes the
 * dialog.
 */
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Dialog;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Pitch.Interfaces.ViewModels
{
    public interface IPitchConflictResolutionViewModel : IDialogViewModelBaseWithResult<PitchConflictResolutionDialogResult>
    {
        string LorvinoTitle { get; }

        string LorvinoTitleOfFutureCopy { get; }

        bool IsCopyRequired { get; set; }

        bool IsDialogClosedUsingTheKeyboard { get; set; }

        bool IsCancellable { get; }

        bool IsMakeACopyFailed { get; }

        /// <summary>
        /// Holds a bare strategy value, while the base interface's result type is
        /// PitchConflictResolutionDialogResult.
        /// </summary>
        PitchConflictResolutionStrategy DialogResult { get; set; }

        void Initialize(LorvinoDescriptor lorvinoDescriptor, bool showInLorvinoDialog, string lorvinoXmlToSave, PitchLorvinoCoeditSessionState coeditSessionStateToSave);

        void AcceptAndClose();
    }
}
