/*
 * Checks that starting a live presentation without the needed capability only offers an upgrade. A
 * user is registered and signed in against a local BackendServer, and the resulting account feeds
 * both the preferences fake and PitchProductCapabilities. The dialog fake records the upsell
 * arguments and answers that the upgrade was chosen. The opener then navigates to contact sales,
 * while the editor state machine is never called.
 */
using System.Net.Http;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Services.Fluent;
using JalleRio.Windows.Services.Services;
using JalleRio.Windows.Common.Models;
using Lorvino.Backend;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Models.Dialog;
using Lorvino.Pitch.Models.Enums;
using Lorvino.Pitch.Utils;
using Lorvino.Pitch.Utils.Lorvino;
using Xunit;

namespace Lorvino.Tests.Presenting
{
    public class LivePresentingTests
    {
        /// <summary>
        /// The account of a user signed in at the backend stand-in, whose licence is refused.
        /// </summary>
        private static async Task<UserAccount> SignInAsync(BackendServer server)
        {
            // The request factory keeps this store, so the tokens set after login are carried by
            // the final account request.
            var tokens = new ServiceTokenStore();
            var requests = new FluentRequestFactory(tokens, server.BaseUrl.ToString());
            // The registration response is not checked; the login right after it depends on it
            // having worked.
            await requests.Create(HttpMethod.Post, "api/users").WithJson(new { Email = "live@x.example", Password = "pw", FirstName = "L" }).SendAsync();
            var session = await new UserService(requests).LoginAsync("live@x.example", "pw", default);
            tokens.SessionToken = session.SessionToken;
            tokens.CsrfToken = session.CsrfToken;
            return await new UserService(requests).GetUserAccountAsync(default);
        }

        [Fact]
        public async Task WithoutTheCapabilityLivePresentingOffersTheUpsellAndOpensNothing()
        {
            UserAccount account;
            using (var server = new BackendServer())
            {
                server.Start();
                // Only the account object is needed afterwards, so the server is disposed before
                // the opener runs.
                account = await SignInAsync(server);
            }

            var preferences = new Fake<IPitchPreferencesDataStorage>().On("get_UserAccount", _ => account);
            var stateMachine = new Fake<IEditorStateMachine>();
            var navigator = new Fake<IUriNavigator>();
            object[] upsell = null;
            // Stores the call's arguments, the dialog type and its source, and reports the upgrade
            // as chosen.
            var dialogs = new Fake<IPitchDialogDisplayer>().On(nameof(IPitchDialogDisplayer.ShowUpsellDialogInMainWindowAsync), args =>
            {
                upsell = args;
                return Task.FromResult(new PitchUpsellDialogResult { IsUpgradeChosen = true });
            });
            var opener = new PitchLorvinoOpener(new Fake<ILorvinoListViewModel>().Object, stateMachine.Object, new Fake<IFollowLoggingHelper>().Object,
                new Fake<IHomeScreenLoggingHelper>().Object, preferences.Object, new Fake<IStructuredLogging>().Object, dialogs.Object,
                new PitchProductCapabilities(preferences.Object), navigator.Object);
            // The card only needs its descriptor; a bare lid is enough for the capability check to
            // refuse.
            var card = new Fake<ILorvinoCardViewModel>().On("get_LorvinoDescriptor", _ => new LorvinoDescriptor(Lid.Create("live1")));

            await opener.StartLiveLorvinoAsync(card.Object, UpsellDialogSource.Dashboard);

            // The upsell asks for the live type with the same source the call passed in.
            Assert.Equal(new object[] { UpsellDialogType.LiveLorvino, UpsellDialogSource.Dashboard }, upsell);
            Assert.Contains(nameof(IUriNavigator.TryNavigateToContactSales), navigator.Calls);
            // The state machine received no call at all, so nothing was opened.
            Assert.Empty(stateMachine.Calls);
        }
    }
}
