/*
 * Tests two account views against inputs the tests feed by hand. The expiry banner gets its
 * licences from the private Authenticator, whose licence-state stream is a Subject that the test
 * pushes UserAccount values into. The upsell dialog's title, button text and reported choice are
 * compared with bare text-key strings. xUnit builds a new class instance for each test, so the
 * fields below start fresh every time.
 */
using System;
using System.Globalization;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Logging;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Models;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Enums;
using Lorvino.Pitch.Utils;
using Lorvino.Pitch.ViewModels;
using Lorvino.Pitch.ViewModels.Dialogs;
using Lorvino.Tests.Core;
using Xunit;

namespace Lorvino.Tests.Account
{
    public class ExpiryBannerAndUpsellTests
    {
        /// <summary>
        /// One ViewModelFakes object fills several constructor slots of both view models at once.
        /// </summary>
        private readonly ViewModelFakes texts = new ViewModelFakes();
        /// <summary>
        /// Nothing reaches the banner until a test calls OnNext on this authenticator's Licence
        /// subject.
        /// </summary>
        private readonly Authenticator authenticator = new Authenticator();
        /// <summary>
        /// Logging is built over SignInTests.Fakes, whose Info, Error and Fatal methods do nothing.
        /// </summary>
        private readonly IStructuredLogging logging = new StructuredLogging(new SignInTests.Fakes());

        /// <summary>
        /// Shown with fewer than 30 days left, for a licence that does not renew or a trial that is
        /// not single-user.
        /// </summary>
        [Theory]
        [InlineData(30, false, false, false, false)]
        [InlineData(29, false, false, false, true)]
        [InlineData(0, false, false, true, false)]
        [InlineData(0, true, false, true, true)]
        [InlineData(0, true, true, false, false)]
        public void TheBannerShowsInTheLastMonth(int daysLeft, bool inTrial, bool singleUser, bool autoRenewal, bool visible)
        {
            // The banner must be hidden before any licence has arrived.
            var banner = new PitchExpirationNotificationBarViewModel(authenticator, texts, null, texts, logging);
            Assert.False(banner.IsVisible);

            // ValidUntil is Budapest time (UTC+1 or +2): half a day later keeps the whole days left.
            var validUntil = DateTime.UtcNow.AddDays(daysLeft).AddHours(12).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            // A Subject delivers to its current subscribers inside OnNext, so the asserts below
            // can read the result right away; the banner must already be listening when it is
            // constructed. For example, 29 days with no trial and no renewal shows the banner, 30
            // days hides it, and a single-user trial stays hidden even with 0 days.
            authenticator.Licence.OnNext(new UserAccount
            {
                IsAutoRenewal = autoRenewal,
                EffectiveLicenseInformation = new LicenseInformation { IsEnabled = true, IsInTrial = inTrial, IsSingleUser = singleUser, ValidUntil = validUntil }
            });

            // With 29 days, ValidUntil is 29 days and 12 hours from now, and DaysLeft is expected
            // to be exactly 29.
            Assert.Equal(daysLeft, banner.DaysLeft);
            Assert.Equal(visible, banner.IsVisible);
        }

        [Fact]
        public void TheUpsellDialogReportsItsChoice()
        {
            // The dialog's images are pack: URIs, a scheme WPF registers when it starts.
            if (!UriParser.IsKnownScheme("pack"))
            {
                // The -1 means the scheme has no default port; the check above matters because
                // UriParser.Register throws if the scheme is already registered.
                UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
            }

            // The shared texts object provides the account, here with a default
            // LicenseInformation.
            texts.UserAccount = new UserAccount { EffectiveLicenseInformation = new LicenseInformation() };
            // Both dialogs are disposed when the using block ends.
            using (var contact = new PitchUpsellDialogViewModel(texts, new I18n(texts, texts), logging, texts))
            using (var closed = new PitchUpsellDialogViewModel(texts, new I18n(texts, texts), logging, texts))
            {
                // A LiveLorvino dialog opened from the editor is expected to offer contact-sales
                // instead of upgrade.
                contact.Initialize(null, UpsellDialogType.LiveLorvino, UpsellDialogSource.Editor);
                Assert.Equal("LiveLorvinoPaywallTitle", contact.Title.Value);
                Assert.Equal("UpsellDialogContactSales", contact.UpgradeButtonText.Value);
                // Contacting sales is reported as choosing the upgrade.
                contact.ContactSales();
                Assert.True(contact.Result.IsUpgradeChosen);

                closed.Initialize(null, UpsellDialogType.Analytics, UpsellDialogSource.DetailsView);
                Assert.Equal("UpgradeNowButton", closed.UpgradeButtonText.Value);
                // Closing without picking anything must report that no upgrade was chosen.
                closed.Close();
                Assert.False(closed.Result.IsUpgradeChosen);
            }

            // The editor asks for any feature but commenting as a premium feature; its dialog is logged as a paywall.
            Assert.Equal(FeatureLogFieldValues.Paywall, UpsellDialogType.PremiumFeature.ToFeatureLogFieldValue());
        }

        /// <summary>
        /// Only LicenseStateUpdated and IsUserAllowedToRunDesktop give answers; any other member
        /// throws NotSupportedException, so an unexpected call makes the test fail.
        /// </summary>
        private class Authenticator : IPitchUserAuthenticator
        {
            /// <summary>
            /// The Subject replays nothing, so an account pushed before the banner subscribes is
            /// lost.
            /// </summary>
            public Subject<UserAccount> Licence { get; } = new Subject<UserAccount>();
            public IObservable<AuthenticationResult> AuthenticationResultCachedStream => throw new NotSupportedException();
            public IObservable<UserAccount> LicenseStateUpdated => Licence;
            public bool IsUserAllowedToRunDesktop => false;
            public LicenseData GetLicenseData(LicenseInformation licenseInformation) => throw new NotSupportedException();
            public Task RefreshUserNameAsync() => throw new NotSupportedException();
            public Task<bool> LoginAsync(string email, string password) => throw new NotSupportedException();
            public Task LogoutAsync() => throw new NotSupportedException();
            public Task<RefreshStoredAuthAndAccountResult> RefreshStoredAuthTokenAndUserAccountAsync(CancellationToken cancellationToken) => throw new NotSupportedException();
            public void Dispose() { }
        }
    }
}
