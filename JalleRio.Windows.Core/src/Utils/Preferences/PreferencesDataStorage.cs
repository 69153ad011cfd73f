/*
 * Holds the account and session in memory and mirrors them in secure preferences under fixed keys.
 * Initialize loads them at start. The Update methods then replace the value in memory, write it
 * through the Save methods, and only afterwards push it to subscribers. Subclasses can change
 * which licence counts through the virtual methods. OrganizationId follows the effective licence
 * each time an account is loaded or set.
 */
using System;
using System.Reactive.Subjects;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Platform;
using Newtonsoft.Json;

namespace JalleRio.Windows.Core.Utils.Preferences
{
    /// <summary>
    /// Keeps the signed-in user's account (with its licence) and sign-in session in the secure
    /// preferences storage, and tells observers when either changes.
    /// </summary>
    public abstract class PreferencesDataStorage : IPreferencesDataStorage, IObservable<SessionData>, IObservable<UserAccount>
    {
        private readonly IPreferencesStorage preferencesStorage;
        /// <summary>
        /// These Subjects keep no last value: a subscriber sees only changes made after it
        /// subscribes, never what Initialize loaded.
        /// </summary>
        private readonly Subject<SessionData> sessionChanges = new Subject<SessionData>();
        private readonly Subject<UserAccount> accountChanges = new Subject<UserAccount>();

        protected PreferencesDataStorage(IPreferencesStorage preferencesStorage, IRegistryStorage registryStorage)
        {
            this.preferencesStorage = preferencesStorage;
        }

        public UserAccount UserAccount { get; private set; }

        public string UserAccountJson => UserAccount == null ? null : JsonConvert.SerializeObject(UserAccount);

        public SessionData SessionData { get; private set; }

        /// <summary>
        /// The organisation of the effective licence; null for a licence of no organisation.
        /// </summary>
        public string OrganizationId { get; private set; }

        /// <summary>
        /// Reads the stored session and account.
        /// </summary>
        public virtual void Initialize()
        {
            string sessionToken = preferencesStorage.GetSecureValue(PreferencesStorageKeys.SessionTokenKey);
            // A stored CSRF token alone makes no session; the session exists only when the session
            // token is non-empty.
            SessionData = string.IsNullOrEmpty(sessionToken)
                ? null
                : new SessionData { SessionToken = sessionToken, CsrfToken = preferencesStorage.GetSecureValue(PreferencesStorageKeys.CsrfTokenKey) };
            UserAccount = InitializeUserAccount();
        }

        /// <summary>
        /// The stored account with its effective licence; null when none is stored.
        /// </summary>
        public virtual UserAccount InitializeUserAccount()
        {
            var userAccount = Deserialize<UserAccount>(preferencesStorage.GetSecureValue(PreferencesStorageKeys.UserAccountJsonKey));
            if (userAccount != null)
            {
                // A stored licence is preferred; the one derived from the account is used only
                // when none is stored or it cannot be read.
                var licenseInformation = ReadLicenseInformation();
                userAccount.EffectiveLicenseInformation = licenseInformation ?? GetEffectiveLicenseInformation(userAccount);
                SetOrganizationId(userAccount.EffectiveLicenseInformation);
            }

            return userAccount;
        }

        /// <summary>
        /// The licence this product goes by, out of the account's licences.
        /// </summary>
        public virtual LicenseInformation GetEffectiveLicenseInformation(UserAccount userAccount)
        {
            // This can be null, and then SetOrganizationId makes OrganizationId null too.
            return userAccount.Core;
        }

        /// <summary>
        /// The stored effective licence; null when none is stored.
        /// </summary>
        public virtual LicenseInformation ReadLicenseInformation()
        {
            return Deserialize<LicenseInformation>(preferencesStorage.GetSecureValue(PreferencesStorageKeys.LicenseInformationJsonKey));
        }

        public void UpdateUserAccount(UserAccount userAccount)
        {
            if (userAccount != null)
            {
                // Unlike loading, an update always derives the licence from the account and
                // ignores the stored one, which SaveUserAccount then overwrites.
                userAccount.EffectiveLicenseInformation = GetEffectiveLicenseInformation(userAccount);
                SetOrganizationId(userAccount.EffectiveLicenseInformation);
            }

            // A null account is accepted: SaveUserAccount removes both keys and subscribers
            // receive null.
            UserAccount = userAccount;
            SaveUserAccount();
            accountChanges.OnNext(userAccount);
        }

        public void UpdateSessionData(SessionData sessionData)
        {
            SessionData = sessionData;
            SaveUserPreferences();
            sessionChanges.OnNext(sessionData);
        }

        /// <summary>
        /// Stores the account and its effective licence; removes them when the account is not valid.
        /// </summary>
        public virtual void SaveUserAccount()
        {
            if (IsUserAccountValid())
            {
                preferencesStorage.StoreSecure(PreferencesStorageKeys.UserAccountJsonKey, UserAccountJson);
                // Example: when the effective licence is null, the text "null" is stored. On the
                // next start Deserialize turns it back into null, so InitializeUserAccount falls
                // back to GetEffectiveLicenseInformation.
                preferencesStorage.StoreSecure(PreferencesStorageKeys.LicenseInformationJsonKey, JsonConvert.SerializeObject(UserAccount.EffectiveLicenseInformation));
            }
            else
            {
                preferencesStorage.Remove(PreferencesStorageKeys.UserAccountJsonKey);
                preferencesStorage.Remove(PreferencesStorageKeys.LicenseInformationJsonKey);
            }
        }

        /// <summary>
        /// Stores the sign-in session (removes it when there is none).
        /// </summary>
        public virtual void SaveUserPreferences()
        {
            // A missing or empty session token removes both keys, so a CSRF token is never left
            // stored without its session token.
            if (string.IsNullOrEmpty(SessionData?.SessionToken))
            {
                preferencesStorage.Remove(PreferencesStorageKeys.SessionTokenKey);
                preferencesStorage.Remove(PreferencesStorageKeys.CsrfTokenKey);
                return;
            }

            preferencesStorage.StoreSecure(PreferencesStorageKeys.SessionTokenKey, SessionData.SessionToken);
            // A null CSRF token is written as an empty string, so the key is always written
            // together with the session token.
            preferencesStorage.StoreSecure(PreferencesStorageKeys.CsrfTokenKey, SessionData.CsrfToken ?? string.Empty);
        }

        public bool IsUserAccountValid()
        {
            // An account whose UserId is not valid counts as none here, so SaveUserAccount removes
            // the stored copy instead of saving it.
            return UserAccount != null && UserAccount.UserId.IsValid();
        }

        protected void SetOrganizationId(LicenseInformation licenseInformation)
        {
            OrganizationId = licenseInformation?.Organization?.Id;
        }

        public IDisposable Subscribe(IObserver<SessionData> observer)
        {
            return sessionChanges.Subscribe(observer);
        }

        public IDisposable Subscribe(IObserver<UserAccount> observer)
        {
            return accountChanges.Subscribe(observer);
        }

        private static T Deserialize<T>(string json)
            where T : class
        {
            // Missing, empty or malformed JSON all give null, so a damaged stored value behaves
            // like no value instead of stopping start-up.
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
