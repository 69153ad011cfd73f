/*
 * Delete-link confirmation with three actions: cancel, revoke and keep data, or revoke and delete
 * data.
 */
using Lorvino.Pitch.Models.Dialog;
using Lorvino.Pitch.Models.Enums;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Pitch.Interfaces.ViewModels
{
    public interface IPitchDeleteLinkDialogViewModel : IDialogViewModelBaseWithResult<PitchDeleteLinkConfirmationResult>
    {
        /// <summary>
        /// A flags value: Cancel is 0, RevokeLink 1 and ResetAnalytics 2, so revoking with a reset
        /// gives 3.
        /// </summary>
        PitchDeleteLinkUserAction DialogResult { get; }

        bool HasAnalyticsData { get; }

        void Cancel();

        void RevokeAndKeepData();

        void RevokeAndDeleteData();
    }
}
