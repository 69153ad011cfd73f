/*
 * Trial-expired dialog returning a DialogResult. Initialize takes the user account and whether the
 * dialog was opened from login, the same pair the factory's trial-expired creator receives.
 */
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchTrialExpiredDialogViewModel : IDialogViewModelBaseWithResult<DialogResult>
    {
        string ContactEmail { get; }

        string AdminContactEmail { get; }

        bool IsGroupAdmin { get; }

        bool IsSingleUser { get; }

        bool IsActivateEnabled { get; }

        bool IsCancelEnabled { get; }

        void Initialize(UserAccount userAccount, bool fromLogin);

        void Activate();
    }
}
