using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reactive.Linq;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Utils.Localization;
using JalleRio.Windows.Core.Utils.Preferences;
using Xunit;

namespace Lorvino.Tests.Core
{
    public class PreferencesAndTranslationTests
    {
        [Fact]
        public void PreferencesKeepTheAccountLicenceAndSessionUntilSignOut()
        {
            var store = new MemoryPreferences();
            var preferences = new Preferences(store);
            preferences.UpdateSessionData(new SessionData { SessionToken = "session", CsrfToken = "csrf" });
            preferences.UpdateUserAccount(new UserAccount
            {
                UserId = UserId.Create("42"),
                Email = "ada@example.org",
                Core = new LicenseInformation { IsEnabled = true, ValidUntil = "2030-01-31T23:59:59", LicenseName = "Team" }
            });

            var reread = new Preferences(store);
            reread.Initialize();
            Assert.Equal(UserId.Create("42"), reread.UserAccount.UserId);
            Assert.Equal("ada@example.org", reread.UserAccount.Email);
            Assert.True(reread.UserAccount.EffectiveLicenseInformation.IsEnabled);
            Assert.Equal("Team", reread.ReadLicenseInformation().LicenseName);
            Assert.Equal(new DateTime(2030, 1, 31, 23, 59, 59), reread.UserAccount.EffectiveLicenseInformation.ValidUntilDateTime());
            Assert.Equal("session", reread.SessionData.SessionToken);
            Assert.Equal("csrf", reread.SessionData.CsrfToken);

            reread.UpdateUserAccount(null);
            reread.UpdateSessionData(null);
            var signedOut = new Preferences(store);
            signedOut.Initialize();
            Assert.Null(signedOut.UserAccount);
            Assert.Null(signedOut.SessionData);
        }

        [Fact]
        public void TranslationsFallBackToEnglishThenToTheKey()
        {
            var localization = new Localization { CurrentUICulture = new CultureInfo("fr-FR") };
            var translations = new TranslationManager(localization);
            Assert.Equal("OK", translations.GetTranslation("OkButton"));
            Assert.Equal("Sign out", translations.GetTranslation("SignOutMenuItem", new CultureInfo("en-GB")));
            Assert.Equal("NoSuchKey", translations.GetTranslation("NoSuchKey"));

            using (var i18n = new I18n(translations, localization))
            {
                string cancel = i18n.CancelButton;
                Assert.Equal("Cancel", cancel);
                Assert.Equal("Downloading template 2 of 5", i18n.TemplateDialogTemplatesOnProgressNumberOfTemplatesDownloaded(2, 5).Value);
                Assert.Equal("PDF files (*.pdf)|*.pdf", i18n.GetTranslatedFileExtensionFilter("*.pdf"));
            }
        }

        private class Preferences : PreferencesDataStorage
        {
            public Preferences(IPreferencesStorage storage) : base(storage, null)
            {
            }
        }

        private class MemoryPreferences : IPreferencesStorage
        {
            private readonly Dictionary<string, string> values = new Dictionary<string, string>();
            public SecureValue GetSecureValue(string key) => new SecureValue(values.TryGetValue(key, out var v) ? v : null);
            public bool GetSecureValue(string key, bool defaultValue) => values.TryGetValue(key, out var v) ? bool.Parse(v) : defaultValue;
            public void StoreSecure(string key, string value) => values[key] = value;
            public void StoreSecure(string key, bool value, bool persistImmediately = false) => values[key] = value.ToString();
            public void Remove(string key) => values.Remove(key);
        }

        private class Localization : ILocalizationManager
        {
            public IObservable<CultureInfo> CultureChanged => Observable.Never<CultureInfo>();
            public CultureInfo CurrentUICulture { get; set; }
        }
    }
}
