/*
 * Drives the dialog shown when a trial has ended. Initialize reads the account's effective licence
 * to set the single-user and group-admin flags and the admin's email, then logs that the dialog
 * was shown. Those flags decide whether Activate is enabled or Cancel is offered instead. Activate
 * logs the click, opens the renewal page outside acceptance tests, and sets DialogResult to
 * Accept. Both log entries carry the same three flags, so Initialize runs before Activate for
 * those fields to hold this account's values.
 */
using System.Windows;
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
using Lorvino.Pitch.Interfaces;

namespace Lorvino.Pitch.ViewModels.Dialogs
{
    /// <summary>
    /// Dialog for an ended trial. A single user or a group admin can buy the licence (Activate);
    /// a member of a group can only ask the admin, and may close the dialog.
    /// </summary>
    public class PitchTrialExpiredDialogViewModel : DialogViewModelBase<DialogResult, CommonUserAction>, IPitchTrialExpiredDialogViewModel
    {
        private readonly IUriNavigator uriNavigator;
        private readonly IStructuredLogging structuredLogging;
        private bool isSingleUser;
        private bool isGroupAdmin;
        /// <summary>
        /// Used only to choose the renewal page in Activate.
        /// </summary>
        private bool isEduLicense;
        /// <summary>
        /// Used only as the from_login log field.
        /// </summary>
        private bool isDisplayedAtLogin;
        /// <summary>
        /// Starts empty, so the view has a string before Initialize runs. It stays empty when the
        /// licence has no organization.
        /// </summary>
        private string adminContactEmail = "";

        public PitchTrialExpiredDialogViewModel(ILocalizationManager localizationManager, IUriNavigator uriNavigator,
            IStructuredLogging structuredLogging)
            : base(localizationManager)
        {
            this.uriNavigator = uriNavigator;
            this.structuredLogging = structuredLogging;
        }

        public string ContactEmail => PitchLicenseExpiredDialogViewModel.ContactSalesEmail;

        public string AdminContactEmail
        {
            get => adminContactEmail;
            private set => Set(ref adminContactEmail, value);
        }

        public bool IsGroupAdmin
        {
            get => isGroupAdmin;
            private set
            {
                if (Set(ref isGroupAdmin, value))
                {
                    // IsActivateEnabled and IsCancelEnabled both derive from these two flags, so
                    // each setter notifies them again when its value really changes.
                    NotifyOfPropertyChange(() => IsActivateEnabled);
                    NotifyOfPropertyChange(() => IsCancelEnabled);
                }
            }
        }

        public bool IsSingleUser
        {
            get => isSingleUser;
            private set
            {
                if (Set(ref isSingleUser, value))
                {
                    NotifyOfPropertyChange(() => IsActivateEnabled);
                    NotifyOfPropertyChange(() => IsCancelEnabled);
                }
            }
        }

        public bool IsActivateEnabled => IsSingleUser || IsGroupAdmin;

        /// <summary>
        /// Exactly one of Activate and Cancel is enabled. For example, a group member who is
        /// neither admin nor single user gets Cancel only.
        /// </summary>
        public bool IsCancelEnabled => !IsActivateEnabled;

        public override WindowId ParentWindowId => WindowId.MainWindow;

        protected override void InitializeUI()
        {
        }

        public override DialogResult CreateNewResult(CommonUserAction userAction)
        {
            // The user action is not recorded in the result, so callers always get an empty
            // DialogResult.
            return new DialogResult();
        }

        public void Initialize(UserAccount userAccount, bool fromLogin)
        {
            var licenseInformation = userAccount.EffectiveLicenseInformation;
            isDisplayedAtLogin = fromLogin;
            isEduLicense = userAccount.IsEdu;
            IsSingleUser = licenseInformation.IsSingleUser;
            // Without an organization, the user is not a group admin and the admin email stays
            // empty.
            IsGroupAdmin = licenseInformation.Organization?.IsAdmin ?? false;
            AdminContactEmail = licenseInformation.Organization?.GroupAdminEmail ?? "";
            // Logged after the flags are set, so the entry carries this account's values.
            LogTrialExpiredEvent(ActionLogFieldValues.Init, TriggerLogFieldValues.Software);
        }

        /// <summary>
        /// Opens the purchase page (single-user or group licence) and closes the dialog; the
        /// licence is checked again when the account is next refreshed.
        /// </summary>
        public void Activate()
        {
            // Ignores the call whenever Activate is not enabled, for example for a group member.
            if (!IsActivateEnabled)
            {
                return;
            }

            LogTrialExpiredEvent(ActionLogFieldValues.Clicked, TriggerLogFieldValues.UserClick);
            // Browser navigation is skipped under acceptance tests.
            if (!Application.Current.StartedByAcceptanceTest())
            {
                // isEduLicense and IsSingleUser choose which renewal page is opened.
                uriNavigator.TryNavigateToRenewPage(isEduLicense, IsSingleUser);
            }

            DialogResult = CommonUserAction.Accept;
        }

        private void LogTrialExpiredEvent(ActionLogFieldValues action, TriggerLogFieldValues trigger)
        {
            structuredLogging
                .CreateLogEntry(action, ObjectLogFieldValues.TrialUpgradeNow, trigger)
                .WithFeature(FeatureLogFieldValues.Paywall)
                .AddField("is_single_user_license", IsSingleUser.ToUint())
                .AddField("is_group_admin", IsGroupAdmin.ToUint())
                .AddField("from_login", isDisplayedAtLogin.ToUint())
                .Log();
        }
    }
}
