/*
 * Extends the shared preferences storage with Pitch license handling and two extra settings.
 * InitializeUserAccount builds the license from the current secure keys or, failing that, from
 * legacy Pitch keys. SaveUserAccount writes back the feature flags that ReadLicenseInformation
 * later reads, and deletes the legacy license keys on every save. The IgnoreDeltaUpdates flag
 * lives in the registry: Initialize loads it and announces it once, and SaveUserPreferences writes
 * it back. Sidebar visibility is stored separately through its own getter and setter.
 */
using System;
using System.Reactive.Subjects;
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Common;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Models.Specific;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Utils.Preferences;

namespace Lorvino.Pitch.Utils
{
    public class PitchPreferencesDataStorage : PreferencesDataStorage, IPitchPreferencesDataStorage
    {
        private readonly IPreferencesStorage preferencesStorage;
        private readonly IRegistryStorage registryStorage;
        /// <summary>
        /// A plain Subject, so only subscribers present when Initialize runs receive the value;
        /// later subscribers see only the completion.
        /// </summary>
        private readonly ISubject<bool> ignoreDeltaUpdatesInitialized;

        public PitchPreferencesDataStorage(
            IPreferencesStorage preferencesStorage,
            IRegistryStorage registryStorage) 
            : base(preferencesStorage, registryStorage)
        {
            this.preferencesStorage = preferencesStorage;
            this.registryStorage = registryStorage;

            ignoreDeltaUpdatesInitialized = new Subject<bool>();
        }
        public IObservable<bool> IgnoreDeltaUpdatesInitialized => ignoreDeltaUpdatesInitialized;

        public bool IgnoreDeltaUpdates { get; set; }

        public override LicenseInformation GetEffectiveLicenseInformation(UserAccount userAccount)
        {
            // The Pitch license is the effective one; the account must not be null.
            return userAccount.Pitch;
        }

        public override UserAccount InitializeUserAccount()
        {
            var userAccount = base.InitializeUserAccount();

            if (userAccount != null)
            {
                // The legacy keys are consulted only when ReadLicenseInformation returns null, and
                // the same license object becomes both the Pitch and the effective license.
                var licenseInformation = ReadLicenseInformation() ?? ReadOldPitchLicenseData();
                SetOrganizationId(licenseInformation);

                userAccount.Pitch = licenseInformation;
                userAccount.EffectiveLicenseInformation = licenseInformation;

                var canCreateLorvino = preferencesStorage.GetSecureValue(PreferencesStorageKeys.OldPitchIsLorvinoContentEnabledKey);
                // The stored content flag, written by SaveUserAccount from Core, restores Core as
                // an enabled license; when the flag is false, Core keeps whatever the base account
                // set.
                if (canCreateLorvino)
                {
                    userAccount.Core = new LicenseInformation { IsEnabled = true };
                }
            }

            return userAccount;
        }

        public override void Initialize()
        {
            base.Initialize();

            IgnoreDeltaUpdates = registryStorage.TryReadPerGlobalBoolValue(RegistryBoolStorageKeys.IgnoreDeltaUpdates);
            // Emitting and completing in one step means the stream carries exactly one value per
            // instance; a second Initialize would publish nothing further.
            ignoreDeltaUpdatesInitialized.OnNext(IgnoreDeltaUpdates);
            ignoreDeltaUpdatesInitialized.OnCompleted();
        }

        public override void SaveUserPreferences()
        {
            base.SaveUserPreferences();

            registryStorage.TryWriteGlobalBoolValue(RegistryBoolStorageKeys.IgnoreDeltaUpdates, IgnoreDeltaUpdates);
        }

        public override void SaveUserAccount()
        {
            base.SaveUserAccount();

            // A valid account stores its three feature flags, the content flag (false when Core is
            // null) and the account JSON; an invalid one has those same five keys removed.
            if (IsUserAccountValid())
            {
                preferencesStorage.StoreSecure(PreferencesStorageKeys.OldPitchIsPitchLorvinoCreationEnabledKey, UserAccount.IsPitchLorvinoCreationEnabled());
                preferencesStorage.StoreSecure(PreferencesStorageKeys.OldPitchIsShareForCommentingEnabledKey, UserAccount.IsShareForCommentingEnabled());
                preferencesStorage.StoreSecure(PreferencesStorageKeys.OldPitchIsLiveLorvinoEnabledKey, UserAccount.IsLiveLorvinoEnabled());
                preferencesStorage.StoreSecure(PreferencesStorageKeys.OldPitchIsLorvinoContentEnabledKey, UserAccount.Core?.IsEnabled ?? false);
                preferencesStorage.StoreSecure(PreferencesStorageKeys.OldPitchAccountJsonKey, UserAccountJson);
            }
            else
            {
                preferencesStorage.Remove(PreferencesStorageKeys.OldPitchIsPitchLorvinoCreationEnabledKey);
                preferencesStorage.Remove(PreferencesStorageKeys.OldPitchIsShareForCommentingEnabledKey);
                preferencesStorage.Remove(PreferencesStorageKeys.OldPitchIsLiveLorvinoEnabledKey);
                preferencesStorage.Remove(PreferencesStorageKeys.OldPitchIsLorvinoContentEnabledKey);
                preferencesStorage.Remove(PreferencesStorageKeys.OldPitchAccountJsonKey);
            }

            // These legacy license keys are deleted whatever the account state, including the four
            // that ReadOldPitchLicenseData reads.
            preferencesStorage.Remove(PreferencesStorageKeys.OldPitchIsValidKey);
            preferencesStorage.Remove(PreferencesStorageKeys.OldPitchIsPitchExpired);
            preferencesStorage.Remove(PreferencesStorageKeys.OldPitchValidUntil);
            preferencesStorage.Remove(PreferencesStorageKeys.OldPitchIsInTrial);
            preferencesStorage.Remove(PreferencesStorageKeys.OldPitchTrialExpiryWarningWasSeen);
        }

        public bool IsSidebarOpened()
        {
            // If the sidebar state has never been saved, we'll default to True => It will be visible
            return preferencesStorage.GetSecureValue(PreferencesStorageKeys.IsSidebarOpenedKey, true);
        }

        public void SaveSidebarState(bool isOpened)
        {
            preferencesStorage.StoreSecure(PreferencesStorageKeys.IsSidebarOpenedKey, isOpened, true);
        }

        public override LicenseInformation ReadLicenseInformation()
        {
            var licenseInfo = base.ReadLicenseInformation();

            if (licenseInfo != null)
            {
                // The three feature flags are taken from the keys SaveUserAccount stores, so they
                // carry over between sessions; Features must be non-null when a license is
                // returned.
                licenseInfo.Features.IsPitchCreate = preferencesStorage.GetSecureValue(PreferencesStorageKeys.OldPitchIsPitchLorvinoCreationEnabledKey);
                licenseInfo.Features.CanInviteForPitchComment = preferencesStorage.GetSecureValue(PreferencesStorageKeys.OldPitchIsShareForCommentingEnabledKey);
                licenseInfo.Features.CanRemotePresent = preferencesStorage.GetSecureValue(PreferencesStorageKeys.OldPitchIsLiveLorvinoEnabledKey);
            }

            return licenseInfo;
        }

        public virtual LicenseInformation ReadOldPitchLicenseData()
        {
            var userProductIsLicensed = preferencesStorage.GetSecureValue(PreferencesStorageKeys.OldPitchIsValidKey);
            var userProductValidUntil = preferencesStorage.GetSecureValue(PreferencesStorageKeys.OldPitchValidUntil);
            var userProductIsExpired = preferencesStorage.GetSecureValue(PreferencesStorageKeys.OldPitchIsPitchExpired);
            var userIsInTrial = preferencesStorage.GetSecureValue(PreferencesStorageKeys.OldPitchIsInTrial);

            // The non-short-circuit | runs every TryParse, so all three out values are assigned,
            // and a license is built when any flag parses or the validity string is non-empty. For
            // example, only the valid key set to "True" gives IsEnabled true, with IsExpired and
            // IsInTrial false.
            if (bool.TryParse(userProductIsLicensed, out bool isEnabled) |
                bool.TryParse(userProductIsExpired, out bool isExpired) | bool.TryParse(userIsInTrial, out bool isInTrial)
                | !string.IsNullOrEmpty(userProductValidUntil))
            {
                return new LicenseInformation
                {
                    IsEnabled = isEnabled,
                    ValidUntil = userProductValidUntil,
                    IsExpired = isExpired,
                    IsInTrial = isInTrial,
                    Features = new Features
                    {
                        IsPitchCreate = true, // because old pitch client works with old client library, which knows only create capability
                    }
                };
            }

            // Null when no legacy key yields data, leaving InitializeUserAccount with a null
            // license.
            return null;
        }
    }
}
