/*
 * Backs the license-expired dialog: Initialize takes the account and whether the dialog opened
 * from login, the Is flags decide which paragraphs and buttons show or are enabled, and Continue,
 * Upgrade and CheckLicense are the user actions, with the dialog yielding a DialogResult.
 */
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchLicenseExpiredDialogViewModel : IDialogViewModelBaseWithResult<DialogResult>
    {
        bool IsSecondParagraphVisible { get; }

        bool IsThirdParagraphVisible { get; }

        bool IsContinueEnabled { get; }

        bool IsCancelEnabled { get; }

        bool IsUpgradeSingleUserLicenseEnabled { get; }

        bool IsUpgradeMultiUserLicenseEnabled { get; }

        bool IsCheckLicenseEnabled { get; }

        void Initialize(UserAccount userAccount, bool fromLogin);

        void Continue();

        void Upgrade();

        void CheckLicense();
    }
}
