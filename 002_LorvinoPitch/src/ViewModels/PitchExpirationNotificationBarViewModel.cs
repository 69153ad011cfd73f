/*
 * Drives a dismissable bar that warns about license expiry for trial licenses and for licenses
 * without auto-renewal. The constructor subscribes to the authenticator's license-state stream.
 * Each update goes through HandleLicenseUpdated, which copies license fields into change-notifying
 * properties, works out the days left and an expiration status, and raises change notifications
 * for the computed properties that depend on them. Visibility combines timing with the kind of
 * license. Close and upgrade clicks, and the first non-null update, are sent to structured
 * logging, and Dispose ends the subscription.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Caliburn.Micro;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.Models.Enums;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.ViewModels;

namespace Lorvino.Pitch.ViewModels
{
    public class PitchExpirationNotificationBarViewModel : ViewModelBase, IDisposable, IPitchExpirationNotificationBarViewModel
    {
        private const int DaysInAWeek = 7;
        private const int ApproxAMonth = 30;

        private bool isGroupAdmin;
        private PitchExpirationStatus expiresIn;
        /// <summary>
        /// Starting at int.MaxValue makes both threshold checks false, so the bar stays hidden
        /// until a license update arrives.
        /// </summary>
        private int daysLeft = int.MaxValue;
        private bool isInTrialMode;
        /// <summary>
        /// Starting true keeps IsVisibleForPro false until an update says otherwise. This field has
        /// no notifying setter, so the view learns of a change only through the IsVisible
        /// notification in HandleLicenseUpdated.
        /// </summary>
        private bool isAutoRenewal = true;
        private bool isSingleUserLicense;
        private bool isEduLicense;
        private string licenseName;
        private readonly List<IDisposable> subscriptions;
        private readonly ITranslationManager translationManager;
        private readonly IUriNavigator uriNavigator;
        /// <summary>
        /// Only matters while at least a week remains; under 7 days, IsVisibleByTiming ignores it.
        /// </summary>
        private bool isClosedByUser;
        private readonly IStructuredLogging structuredLogging;
        /// <summary>
        /// Ensures the init event is logged at most once per instance, even though license updates
        /// can repeat.
        /// </summary>
        private bool initHasBeenLogged;

        public PitchExpirationNotificationBarViewModel(IPitchUserAuthenticator userAuthenticator, ITranslationManager translationManager, IUriNavigator uriNavigator, ISchedulerHelper schedulerHelper, IStructuredLogging structuredLogging)
        {
            this.translationManager = translationManager;
            this.uriNavigator = uriNavigator;
            this.structuredLogging = structuredLogging;
            // The subscription is kept so that Dispose can end it.
            subscriptions = new List<IDisposable>
                            {
                                userAuthenticator.LicenseStateUpdated.Subscribe(HandleLicenseUpdated)
                            };
        }

        /// <summary>
        /// The comparison is strict: with 6 days left this is true, with 7 it is false.
        /// </summary>
        public bool IsLessThanOneWeekLeft => (DaysInAWeek > DaysLeft);

        public bool IsLessThanOneMonthLeft => (ApproxAMonth > DaysLeft);

        public bool IsGroupAdmin
        {
            get { return isGroupAdmin; }
            private set
            {
                if (isGroupAdmin == value)
                {
                    return;
                }

                isGroupAdmin = value;
                NotifyOfPropertyChange(nameof(IsGroupAdmin));
            }
        }

        public PitchExpirationStatus ExpiresIn
        {
            get { return expiresIn; }
            set
            {
                if (expiresIn == value)
                {
                    return;
                }

                expiresIn = value;
                NotifyOfPropertyChange(nameof(ExpiresIn));
            }
        }

        public int DaysLeft
        {
            get { return daysLeft; }
            set
            {
                if (daysLeft == value)
                {
                    return;
                }

                daysLeft = value;
                NotifyOfPropertyChange(nameof(DaysLeft));
            }
        }

        public bool IsInTrialMode
        {
            get { return isInTrialMode; }
            private set
            {
                if (isInTrialMode == value)
                {
                    return;
                }

                isInTrialMode = value;
                NotifyOfPropertyChange(nameof(IsInTrialMode));
            }
        }

        public bool IsSingleUserLicense
        {
            get { return isSingleUserLicense; }
            private set
            {
                if (isSingleUserLicense == value)
                {
                    return;
                }

                isSingleUserLicense = value;
                NotifyOfPropertyChange(nameof(IsSingleUserLicense));
                // IsUpgradeAvailable is computed from this property, so it is notified together
                // with it.
                NotifyOfPropertyChange(nameof(IsUpgradeAvailable));
            }
        }

        public string LicenseName
        {
            get { return licenseName; }
            private set
            {
                if (licenseName == value)
                {
                    return;
                }

                licenseName = value;
                NotifyOfPropertyChange(nameof(LicenseName));
            }
        }

        public bool IsUpgradeAvailable => IsSingleUserLicense || IsGroupAdmin;

        /// <summary>
        /// Examples: 10 days left and closed by the user gives false; 5 days left and closed gives
        /// true; 30 days left gives false whatever the user did.
        /// </summary>
        private bool IsVisibleByTiming => IsLessThanOneMonthLeft && (IsLessThanOneWeekLeft || !isClosedByUser);

        /// <summary>
        /// A non-trial license shows the bar only when auto-renewal is off.
        /// </summary>
        private bool IsVisibleForPro => !isInTrialMode && !isAutoRenewal;

        /// <summary>
        /// A trial shows the bar unless it is a single-user license.
        /// </summary>
        private bool IsVisibleForTrial => IsInTrialMode && !IsSingleUserLicense;

        public bool IsVisible => IsVisibleByTiming && (IsVisibleForPro || IsVisibleForTrial);

        /// <summary>
        /// Makes the bar eligible to show again after the user closed it.
        /// </summary>
        public void ResetCloseClicked()
        {
            isClosedByUser = false;
            NotifyOfPropertyChange(nameof(IsVisible));
        }

        public void CloseClicked()
        {
            isClosedByUser = true;
            NotifyOfPropertyChange(nameof(IsVisible));
            LogNotificationCloseClicked();
        }

        public void Upgrade()
        {
            uriNavigator.TryNavigateToRenewPage(isEduLicense, isSingleUserLicense);
            LogNotificationActionClicked();
        }

        public void Dispose()
        {
            subscriptions.DisposeAll();
        }

        private void HandleLicenseUpdated(UserAccount userAccount)
        {
            if (userAccount == null)
            {
                return;
            }
            // With no license information, the account counts as a trial with zero days left, and
            // the other fields keep their earlier values.
            if (userAccount.EffectiveLicenseInformation == null)
            {
                DaysLeft = 0;
                IsInTrialMode = true;
            }
            else
            {
                DaysLeft = GetDaysLeft(userAccount.EffectiveLicenseInformation);
                IsInTrialMode = userAccount.EffectiveLicenseInformation.IsInTrial;
                IsSingleUserLicense = userAccount.EffectiveLicenseInformation.IsSingleUser;
                // An account without an organization counts as not an admin.
                IsGroupAdmin = userAccount.EffectiveLicenseInformation.Organization?.IsAdmin ?? false;
                LicenseName = userAccount.EffectiveLicenseInformation.LicenseName;
                isAutoRenewal = userAccount.IsAutoRenewal;
                isEduLicense = userAccount.IsEdu;
            }

            // Runs after DaysLeft has been set, because the status is derived from it.
            NotifyExpirationStatusChange();
            // The computed properties have no setters, so their inputs changing above does not
            // notify the view; these calls do.
            NotifyOfPropertyChange(nameof(IsLessThanOneWeekLeft));
            NotifyOfPropertyChange(nameof(IsUpgradeAvailable));
            NotifyOfPropertyChange(nameof(IsVisible));
            LogNotificationInit();
        }

        private int GetDaysLeft(LicenseInformation licenseInfo)
        {
            // TimeSpan.Days truncates toward zero, and Max clamps past dates to 0. For example, 2
            // days 23 hours left gives 2, and a date that passed yesterday gives 0.
            return Math.Max((GetValidUntilUtc(licenseInfo) - DateTime.UtcNow).Days, 0);
        }

        private static DateTime GetValidUntilUtc(LicenseInformation licenseInfo)
        {
            var date = licenseInfo.ValidUntilDateTime();
            // DateTime.MinValue is returned unconverted, and GetDaysLeft then clamps its negative
            // span to 0.
            if (date != DateTime.MinValue)
            {
                date = date.FromBudapestTimeZoneToUtc();
            }
            return date;
        }

        private void NotifyExpirationStatusChange()
        {
            // For example, 2 or more days gives FewDays, 1 gives OneDay, and 0 gives
            // LessThanOneDay.
            if (DaysLeft > 1)
            {
                ExpiresIn = PitchExpirationStatus.FewDays;
            }
            else if (DaysLeft > 0)
            {
                ExpiresIn = PitchExpirationStatus.OneDay;
            }
            else
            {
                ExpiresIn = PitchExpirationStatus.LessThanOneDay;
            }
        }

        private void LogNotificationEvent(ActionLogFieldValues action, ObjectLogFieldValues @object, TriggerLogFieldValues trigger)
        {
            // The feature and the name of the days-left field depend on trial mode at the moment
            // of logging.
            structuredLogging.CreateLogEntry(action, @object, trigger)
                .WithFeature(IsInTrialMode ? FeatureLogFieldValues.TrialNotification : FeatureLogFieldValues.GracePeriodNotification)
                .AddField("is_admin", IsGroupAdmin)
                .AddField(IsInTrialMode ? "trial_days_left" : "days_left", DaysLeft)
                .Log();
        }

        private void LogNotificationInit()
        {
            if (initHasBeenLogged)
            {
                return;
            }
            // The logged object tells a trial notification apart from a grace-period one,
            // following the current trial mode.
            LogNotificationEvent(ActionLogFieldValues.Init,IsInTrialMode ? ObjectLogFieldValues.TrialExpirationNotification : ObjectLogFieldValues.GracePeriodExpirationNotification, TriggerLogFieldValues.System);
            initHasBeenLogged = true;

        }

        private void LogNotificationActionClicked()
        {
            // Uses the same trial or grace-period split as the init event, with a user trigger.
            LogNotificationEvent(ActionLogFieldValues.Click, IsInTrialMode ? ObjectLogFieldValues.TrialUpgradeNow : ObjectLogFieldValues.GracePeriodUpgradeNow, TriggerLogFieldValues.User);
        }

        private void LogNotificationCloseClicked()
        {
            // The close event uses one object for both trial and grace period; only the feature
            // field tells them apart.
            LogNotificationEvent(ActionLogFieldValues.Click, ObjectLogFieldValues.ExpirationNotificationClose, TriggerLogFieldValues.User);
        }
    }
}
