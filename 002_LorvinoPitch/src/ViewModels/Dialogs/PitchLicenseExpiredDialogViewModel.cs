/*
 * Backs the dialog shown when the user's license has expired. It enables paragraphs and buttons
 * from the license kind, admin status, whether it opened at login, and DialogState. Initialize
 * copies these facts from the user account and logs an init event. Continue and Upgrade log the
 * click and open the dashboard or the renewal page unless an acceptance test is running. They then
 * either close the dialog, when it opened at login, or move DialogState to Online or Upgrade. In
 * the Upgrade state the check-license button is enabled, and CheckLicense starts a token and
 * account refresh without awaiting it.
 */
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Models.Enums;
using JalleRio.Windows.Common.Constants;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Dialogs;
using JalleRio.Windows.Desktop.Interfaces;
using System;
using System.Windows;
using System.Threading;

namespace Lorvino.Pitch.ViewModels.Dialogs
{
    public class PitchLicenseExpiredDialogViewModel : DialogViewModelBase<DialogResult, CommonUserAction>, IPitchLicenseExpiredDialogViewModel
    {
        private readonly ITranslationManager translationManager;
        private readonly IUriNavigator uriNavigator;
        private readonly IStructuredLogging structuredLogging;
        private readonly IPitchUserAuthenticator pitchUserAuthenticator;
        private bool isSingleUserLicense;
        private bool isDisplayedAtLogin;
        private string? licenseName;
        private bool isGroupAdmin;
        private string adminContactEmail;
        public const string ContactSalesEmail = "sales@company.example";
        /// <summary>
        /// Every enablement flag below compares this against Offline or Upgrade, so its setter
        /// notifies all of them.
        /// </summary>
        private PitchLicenseExpiredDialogState dialogState;
        private bool isEduLicense;

        public PitchLicenseExpiredDialogViewModel(
            ILocalizationManager localizationManager,
            ITranslationManager translationManager,
            IUriNavigator uriNavigator,
            IStructuredLogging structuredLogging,
            IPitchUserAuthenticator pitchUserAuthenticator)
            : base(localizationManager)
        {
            this.translationManager = translationManager;
            this.uriNavigator = uriNavigator;
            this.structuredLogging = structuredLogging;
            this.pitchUserAuthenticator = pitchUserAuthenticator;
        }

        /// <summary>
        /// Pack-relative path to the 128-pixel app icon inside the resource pack named by the
        /// product constant.
        /// </summary>
        public Uri LargeImageUri => new Uri($"{ProductConstants.LorvinoPitchExeResourcePackName}" +
                                            "Assets/Images/App/icon_128x128.png", UriKind.RelativeOrAbsolute);

        public bool IsSingleUserLicense
        {
            get => isSingleUserLicense;
            private set
            {
                if (isSingleUserLicense == value)
                {
                    return;
                }

                // Notifies the derived flags listed below that read IsSingleUserLicense, so bound
                // buttons re-evaluate.
                isSingleUserLicense = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(() => IsThirdParagraphVisible);
                NotifyOfPropertyChange(() => IsContinueEnabled);
                NotifyOfPropertyChange(() => IsCancelEnabled);
                NotifyOfPropertyChange(() => IsUpgradeSingleUserLicenseEnabled);
                NotifyOfPropertyChange(() => IsUpgradeMultiUserLicenseEnabled);
            }
        }

        public bool IsDisplayedAtLogin
        {
            get => isDisplayedAtLogin;
            private set
            {
                if (isDisplayedAtLogin == value)
                {
                    return;
                }

                isDisplayedAtLogin = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(() => IsCancelEnabled);
            }
        }

        public string? LicenseName
        {
            get => licenseName;
            private set
            {
                if (licenseName == value)
                {
                    return;
                }

                licenseName = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsGroupAdmin
        {
            get => isGroupAdmin;
            private set
            {
                if (isGroupAdmin == value)
                {
                    return;
                }

                isGroupAdmin = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(() => IsCancelEnabled);
                NotifyOfPropertyChange(() => IsUpgradeMultiUserLicenseEnabled);
            }
        }

        /// <summary>
        /// Holds an empty string when the account has no organization, as set in Initialize.
        /// </summary>
        public string AdminContactEmail
        {
            get => adminContactEmail;
            private set
            {
                if (adminContactEmail == value)
                {
                    return;
                }

                adminContactEmail = value;
                NotifyOfPropertyChange();
            }
        }
        public PitchLicenseExpiredDialogState DialogState
        {
            get => dialogState;
            set
            {
                if(dialogState == value)
                {
                    return;
                }

                dialogState = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(() => IsSecondParagraphVisible);
                NotifyOfPropertyChange(() => IsThirdParagraphVisible);
                NotifyOfPropertyChange(() => IsContinueEnabled);
                NotifyOfPropertyChange(() => IsCancelEnabled);
                NotifyOfPropertyChange(() => IsUpgradeSingleUserLicenseEnabled);
                NotifyOfPropertyChange(() => IsUpgradeMultiUserLicenseEnabled);
                NotifyOfPropertyChange(() => IsCheckLicenseEnabled);
            }
        }

        /// <summary>
        /// Shown only while Offline and only for a license that is not single-user.
        /// </summary>
        public bool IsSecondParagraphVisible => DialogState == PitchLicenseExpiredDialogState.Offline && !IsSingleUserLicense;

        public bool IsThirdParagraphVisible => DialogState == PitchLicenseExpiredDialogState.Offline && !IsSingleUserLicense;

        /// <summary>
        /// Continue is offered only to single-user licenses while Offline. For example, Offline
        /// with a single-user license enables Continue and the single-user upgrade, and disables
        /// Cancel and the multi-user upgrade.
        /// </summary>
        public bool IsContinueEnabled => DialogState == PitchLicenseExpiredDialogState.Offline && IsSingleUserLicense;

        /// <summary>
        /// Cancel needs all four conditions: Offline, not single-user, not a group admin, and
        /// opened at login. A group admin in the same state gets the multi-user upgrade instead.
        /// </summary>
        public bool IsCancelEnabled => DialogState == PitchLicenseExpiredDialogState.Offline && !IsSingleUserLicense && !IsGroupAdmin && IsDisplayedAtLogin;

        public bool IsUpgradeSingleUserLicenseEnabled => DialogState == PitchLicenseExpiredDialogState.Offline && IsSingleUserLicense;

        public bool IsUpgradeMultiUserLicenseEnabled => DialogState == PitchLicenseExpiredDialogState.Offline && !IsSingleUserLicense && IsGroupAdmin;

        /// <summary>
        /// True only after Upgrade has moved the dialog into the Upgrade state.
        /// </summary>
        public bool IsCheckLicenseEnabled => DialogState == PitchLicenseExpiredDialogState.Upgrade;

        public override WindowId ParentWindowId => WindowId.MainWindow;

        protected override void InitializeUI()
        {
        }

        /// <summary>
        /// Returns an empty result that carries nothing from userAction.
        /// </summary>
        public override DialogResult CreateNewResult(
            CommonUserAction userAction)
        {
            return new DialogResult
            {

            };
        }

        /// <summary>
        /// Must run before the dialog is shown; it assigns through the property setters so the
        /// dependent flags raise change notifications.
        /// </summary>
        public void Initialize(UserAccount userAccount, bool fromLogin)
        {
            IsDisplayedAtLogin = fromLogin;
            IsSingleUserLicense = userAccount.EffectiveLicenseInformation.IsSingleUser;
            LicenseName = userAccount.EffectiveLicenseInformation.LicenseName;
            // An account with no organization counts as not being an admin.
            IsGroupAdmin = userAccount.EffectiveLicenseInformation.Organization?.IsAdmin ?? false;
            AdminContactEmail = userAccount.EffectiveLicenseInformation.Organization?.GroupAdminEmail ?? "";
            // Only used to choose the renewal page in Upgrade.
            isEduLicense = userAccount.IsEdu;
            // Logged after the fields are set, so the entry carries the current single-user and
            // admin values.
            LogLicenseExpiredInit();
        }

        public void Continue()
        {
            LogLicenseExpiredContinueClicked();

            // Skips opening the browser during acceptance tests, while the close or state change
            // below still happens.
            if (!Application.Current.StartedByAcceptanceTest())
            {
                uriNavigator.TryNavigateToPitchDashboard();
            }

            // Opened at login, the dialog simply closes; otherwise it stays open and switches to
            // Online.
            if (IsDisplayedAtLogin)
            {
                Close();
                return;
            }

            DialogState = PitchLicenseExpiredDialogState.Online;
        }

        public void Upgrade()
        {
            LogLicenseExpiredUpgradeClicked();

            if (!Application.Current.StartedByAcceptanceTest())
            {
                uriNavigator.TryNavigateToRenewPage(isEduLicense, IsSingleUserLicense);
            }

            // Opened at login, the dialog closes; otherwise it stays in the Upgrade state so the
            // user can check the license after renewing.
            if (IsDisplayedAtLogin)
            {
                Close();
                return;
            }

            DialogState = PitchLicenseExpiredDialogState.Upgrade;
        }

        public void CheckLicense()
        {
            // The returned task is discarded and no cancellation is possible, so the log entry is
            // written at once and the refresh outcome is not handled here.
            _ = pitchUserAuthenticator.RefreshStoredAuthTokenAndUserAccountAsync(CancellationToken.None);
            LogLicenseExpiredCheckLicenseClicked();
        }

        #region Logging and Tracking

        /// <summary>
        /// Each license-expired entry is tagged with the paywall feature and with the single-user
        /// and admin flags converted by ToUint.
        /// </summary>
        private void LogLicenseExpiredEvent(
            ActionLogFieldValues action,
            ObjectLogFieldValues @object,
            TriggerLogFieldValues trigger)
        {
            structuredLogging
                .CreateLogEntry(action, @object, trigger)
                .WithFeature(FeatureLogFieldValues.Paywall)
                .AddField("is_single_user_license", IsSingleUserLicense.ToUint())
                .AddField("is_group_admin", IsGroupAdmin.ToUint())
                .Log();
        }

        private void LogLicenseExpiredInit()
        {
            LogLicenseExpiredEvent(ActionLogFieldValues.Init, ObjectLogFieldValues.LicenseExpiredDialog, TriggerLogFieldValues.Software);
        }

        private void LogLicenseExpiredContinueClicked()
        {
            // The click handlers log an Undefined action and trigger; only the object value tells
            // which button was pressed.
            LogLicenseExpiredEvent(ActionLogFieldValues.Undefined, ObjectLogFieldValues.ContinueOffline, TriggerLogFieldValues.Undefined);
        }

        private void LogLicenseExpiredUpgradeClicked()
        {
            LogLicenseExpiredEvent(ActionLogFieldValues.Undefined, ObjectLogFieldValues.UpgradeLicense, TriggerLogFieldValues.Undefined);
        }
        private void LogLicenseExpiredCheckLicenseClicked()
        {
            LogLicenseExpiredEvent(ActionLogFieldValues.Undefined, ObjectLogFieldValues.CheckLicense, TriggerLogFieldValues.Undefined);
        }
        #endregion
    }
}
