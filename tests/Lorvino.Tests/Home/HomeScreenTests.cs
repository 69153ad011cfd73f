using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Logging;
using JalleRio.Windows.Common.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Utils.Localization;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Core.Utils.Sync;
using JalleRio.Windows.Core.Utils.Threading;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Factory;
using JalleRio.Windows.Core.ViewModels.Filter;
using JalleRio.Windows.Services.Fluent;
using JalleRio.Windows.Services.Services;
using Lorvino.Backend;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Models.Enums;
using Lorvino.Pitch.Utils;
using Lorvino.Pitch.Utils.Lorvino;
using Lorvino.Pitch.ViewModels;
using Lorvino.Pitch.ViewModels.UserControls;
using Lorvino.Tests.Core;
using Lorvino.Tests.Pitch;
using Lorvino.Tests.Presenting;
using Xunit;

namespace Lorvino.Tests.Home
{
    /// <summary>
    /// The home screen as the program joins it: the Pitch store on a temporary folder, the user's
    /// online list from the backend stand-in, the Pitch cards, filters and details pane.
    /// </summary>
    public class HomeScreenTests : IDisposable
    {
        /// <summary>
        /// The GUID makes the folder unique; xUnit creates a new instance of this class for each
        /// test, so every test gets its own folder and Dispose removes it.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "lorvino-home-" + Guid.NewGuid().ToString("N"));
        private readonly BackendServer server = new BackendServer();
        /// <summary>
        /// One object that serves as the preferences storage, connection checker, child-window
        /// monitor, logger and sync manager, and provides whatever ViewModelFakes supplies.
        /// </summary>
        private readonly Fakes fakes = new Fakes();
        /// <summary>
        /// Request factories holding the session tokens of accounts a and b; "other" creates
        /// presentations that are then shared with "me".
        /// </summary>
        private readonly FluentRequestFactory me;
        private readonly FluentRequestFactory other;
        private readonly HeldStore store;
        private readonly PitchLorvinoFilterProvider provider;
        private readonly PitchLorvinoFilterListViewModel filters;
        private readonly LorvinoListViewModel list;
        private readonly PitchHomeViewModel home;
        private readonly StructuredLogging logging;
        private readonly PitchOnboardingProvider onboarding;
        private readonly PitchLorvinoCardViewModelFactory cardFactory;
        private readonly RemoteLorvinoLoader loader;

        public HomeScreenTests()
        {
            // Must run before SignIn, which posts to the server's BaseUrl.
            server.Start();
            me = SignIn("a@x.example");
            other = SignIn("b@x.example");
            // Blocks on Result because a constructor cannot await; the view models read account a
            // from the fakes.
            fakes.UserAccount = new UserService(me).GetUserAccountAsync(default).Result;
            var paths = new Paths(root);
            var folders = new FolderStore(paths, new RobustFileManager());
            logging = new StructuredLogging(fakes);
            store = new HeldStore(paths, fakes, logging);
            var descriptorFilter = new LorvinoDescriptorFilter(store, folders, fakes);
            provider = new PitchLorvinoFilterProvider(null, null, descriptorFilter, fakes);
            filters = new PitchLorvinoFilterListViewModel(folders, fakes, fakes, null, null, fakes, fakes, fakes);
            onboarding = CreateOnboarding(paths);
            var cancellation = new CancellationCoordinator();
            var cards = new PitchSynchronizedLorvinoCardViewModelCollection(descriptorFilter, provider, cancellation, cancellation,
                new SlimReaderWriterLock(), onboarding, fakes);
            cardFactory = new PitchLorvinoCardViewModelFactory(null, new PitchPermissionHandler(folders, fakes), null, null, fakes, fakes, fakes,
                fakes, fakes, folders, fakes, fakes, onboarding, logging, cancellation, null, fakes);
            // Fetches the online list as account a, then filters and processes it into the same
            // store the list reads.
            loader = new RemoteLorvinoLoader(new LorvinoService(me), new PitchRemoteLorvinoFilter(),
                new PitchRemoteLorvinoProcessor(store, descriptorFilter, fakes, null, new LorvinoDescriptorFactory(fakes)), store);
            list = new LorvinoListViewModel(store, cards, cardFactory, provider, new TranslationManager(fakes), loader, fakes, fakes);
            var details = new LorvinoDetailsViewModel(new LorvinoDetailsCollaboratorToolbarViewModel(new PitchShareService(me), fakes, fakes.I18n));
            var header = new PitchHeaderViewModel(fakes, store, null, null, null, provider, fakes);
            // ShowHomeAsync expects this view model to make the list its active item once
            // activated.
            home = new PitchHomeViewModel(list, fakes, null, null, fakes, store, null, provider, header, filters, new FakePage(), fakes, fakes, fakes,
                details, fakes.I18n, logging, fakes, descriptorFilter);
        }

        public void Dispose()
        {
            server.Dispose();
            if (Directory.Exists(root))
            {
                // Recursive delete, because the store writes a subfolder for each presentation.
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public async Task HomeListsStoredAndOnlineLorvinosAndFiltersAndSearchNarrowThem()
        {
            await CreateLocalAsync("Local plan");
            // Of the three online presentations, the one created with "1" is titled "Old schema"
            // and is not among the expected cards.
            var mine = await new LorvinoService(me).CreateRemoteLorvinoAsync("2", DesktopPrivacyLevel.Public, default, "My plan");
            await new LorvinoService(me).CreateRemoteLorvinoAsync("1", DesktopPrivacyLevel.Public, default, "Old schema");
            var shared = await new LorvinoService(other).CreateRemoteLorvinoAsync("2", DesktopPrivacyLevel.Public, default, "Their plan");
            // Account b makes a a viewer, so "Their plan" appears in a's list.
            await new PitchShareService(other).AddViewerAsync(shared.Oid, "a@x.example");

            // Three cards: "Local plan", "My plan" and "Their plan". "Old schema" is left out of
            // both the cards and the store.
            await ShowHomeAsync(3);
            Assert.Equal(new[] { "Local plan", "My plan", "Their plan" }, Titles(card => true));
            Assert.Equal(3, store.LorvinoDescriptors.Count);

            // Loading again updates what is stored already: a title changed online is taken.
            await new LorvinoService(me).RenameRemoteLorvinoAsync(mine.Oid, "My new plan");
            // This second load is expected to return an empty collection, yet it still writes the
            // new title into the stored descriptor.
            Assert.Empty(await loader.LoadAsync());
            Assert.Equal("My new plan", store.LorvinoDescriptors.Single(d => d.Oid == mine.Oid).Title);

            // Index 1 is the "My presentations" ownership filter. It hides "Their plan" but keeps
            // the local one.
            filters.SelectedFilter = filters.LorvinoOwnershipFilters[1];
            Assert.Equal(new[] { "Local plan", "My new plan" }, Titles(card => card.IsVisible));
            // The home screen's header is where the search is typed.
            var header = (PitchHeaderViewModel)home.Header;
            // The search combines with the ownership filter and ignores case: "my" matches "My new
            // plan" but not "Local plan".
            header.SearchText = "my";
            Assert.Equal(new[] { "My new plan" }, Titles(card => card.IsVisible));
            header.SearchText = "nothing like it";
            Assert.Empty(Titles(card => card.IsVisible));
            // Once nothing matches, the list shows its no-result message.
            Assert.Equal("No presentations found", list.NoResultInAppMessageText);
        }

        [Fact]
        public async Task HomeShownWhileTheSignInSyncLoadsTheStoreWaitsForThatLoadAndListsEveryStoredLorvino()
        {
            // A second store on the same root writes ten local presentations without holding,
            // because its HoldAfter stays int.MaxValue.
            var earlier = new HeldStore(new Paths(root), fakes, logging);
            for (var i = 0; i < 10; i++)
            {
                await earlier.CreateNewLocalLorvino();
            }

            // The sync's load is held after five presentations; the home screen is shown meanwhile.
            store.HoldAfter = 5;
            // Not awaited: with HoldAfter 5, reads one to five pass and the sixth waits on
            // Release, so the load stalls at five descriptors.
            var syncLoad = store.LoadLorvinoDescriptorsAsync();
            await WaitAsync(() => store.LorvinoDescriptors.Count == 5);
            // Activation is started while the load is still stalled.
            var shown = ((IActivate)home).ActivateAsync();
            await Task.Delay(100);
            // Five descriptors are stored, yet no card is shown: the home screen waits for the
            // whole load instead of listing a partial store.
            Assert.Empty(list.LorvinoThumbnailItems);

            // Completing the single Release task frees the held read and every later one at once.
            store.Release.SetResult(true);
            var loaded = await syncLoad;
            await shown;
            await WaitAsync(() => list.LorvinoThumbnailItems.Count == 10);
            Assert.Equal(10, loaded.Count);
            // Each descriptor the load returned must back a card, so activation uses the same
            // load's result and does not duplicate it.
            Assert.All(loaded, descriptor => Assert.Contains(list.LorvinoThumbnailItems, card => card.LorvinoDescriptor == descriptor));
        }

        [Fact]
        public async Task AfterASignOutTheNextAccountListsOnlyItsOwnLorvinosAndTheFirstGetsItsOwnBackOnce()
        {
            // The program's container, its folders under a temporary root, against the backend stand-in.
            var container = ContainerTests.BuildContainer();
            // Points the accounts' storage root into this test's folder and leaves the rest of the
            // container as the program builds it.
            container.Replace(new Fake<IStorageIdentifierProvider>().On("get_RootFolderName", _ => Path.Combine(root, "accounts")).Object);
            container.Replace<IFluentRequestFactory>(new FluentRequestFactory(container.GetInstance<IServiceTokenStore>(), server.BaseUrl.ToString()));
            // A fake with no set-up behaviour, so the program's real synchronisation does not run
            // during this test.
            container.Replace(new Fake<ISyncManager>().Object);
            var authenticator = container.GetInstance<IUserAuthenticator>();
            var accountStore = container.GetInstance<ILorvinoStore>();
            var accountList = container.GetInstance<LorvinoListViewModel>();
            await new LorvinoService(me).CreateRemoteLorvinoAsync("2", DesktopPrivacyLevel.Public, default, "A online");
            var shared = await new LorvinoService(me).CreateRemoteLorvinoAsync("2", DesktopPrivacyLevel.Public, default, "Shared with B");
            await new PitchShareService(me).AddViewerAsync(shared.Oid, "b@x.example");
            // Sorted titles so the checks do not depend on card order.
            string[] Listed() => accountList.LorvinoThumbnailItems.Select(card => card.LorvinoDescriptor.Title).OrderBy(t => t).ToArray();

            Assert.True(await authenticator.LoginAsync("a@x.example", "pw"));
            var local = await accountStore.CreateNewLocalLorvino();
            local.Title = "A local";
            await accountStore.SaveLorvinoDescriptorAsync(local);
            await ((IActivate)accountList).ActivateAsync();
            // Account a sees three: its local one, its online one, and the one it shared.
            await WaitAsync(() => Listed().Length == 3);

            await authenticator.LogoutAsync();
            // Signing out must empty the list before the next account signs in.
            await WaitAsync(() => Listed().Length == 0);
            Assert.True(await authenticator.LoginAsync("b@x.example", "pw"));
            await WaitAsync(() => Listed().SequenceEqual(new[] { "Shared with B" }));
            // The store keeps only b's presentation; a's local one is not carried over to b.
            Assert.Equal(new[] { shared.Oid }, accountStore.LorvinoDescriptors.Select(d => d.Oid));

            await authenticator.LogoutAsync();
            Assert.True(await authenticator.LoginAsync("a@x.example", "pw"));
            await WaitAsync(() => Listed().SequenceEqual(new[] { "A local", "A online", "Shared with B" }));
            // The wait, then the exact count of three, catches a duplicate card or descriptor that
            // might arrive after the list first matches.
            await Task.Delay(200);
            Assert.Equal(3, accountList.LorvinoThumbnailItems.Count);
            Assert.Equal(3, accountStore.LorvinoDescriptors.Count);
        }

        [Fact]
        public async Task DetailsListTheCollaborators()
        {
            var oid = (await new LorvinoService(me).CreateRemoteLorvinoAsync("2", DesktopPrivacyLevel.Public, default, "Shared")).Oid;
            // Adds b as a collaborator on a presentation that a owns; two entries are expected
            // after this one addition.
            await new PitchShareService(me).AddCollaboratorAsync(oid, "b@x.example");
            await ShowHomeAsync(1);

            // ShowDetails swaps the home screen's active item for the details pane. The toolbar
            // loads its collaborators asynchronously, so the test polls for Loaded.
            home.ShowDetails(list.LorvinoThumbnailItems.Single());
            var details = (LorvinoDetailsViewModel)home.ActiveItem;
            var toolbar = (LorvinoDetailsCollaboratorToolbarViewModel)details.LorvinoDetailsCollaboratorToolbarViewModel;
            await WaitAsync(() => toolbar.State == LorvinoDetailsCollaboratorToolbarState.Loaded);
            Assert.Equal(2, toolbar.Collaborators.Count);
            Assert.Equal("Shared", details.LorvinoDescriptor.Title);
            // The pane's back button goes back through the pane's parent.
            ((IPitchHomeViewModel)details.Parent).HideDetails();
            Assert.Same(list, home.ActiveItem);
        }

        [Fact]
        public async Task CopyMakesASecondLorvinoDeleteRemovesOneAndAViewerMayNotCopy()
        {
            // CreateLocalAsync also writes "<deck/>" as the content; the copy is checked against
            // it.
            var original = await CreateLocalAsync("Deck");
            var shared = await new LorvinoService(other).CreateRemoteLorvinoAsync("2", DesktopPrivacyLevel.Public, default, "Theirs");
            await new PitchShareService(other).AddViewerAsync(shared.Oid, "a@x.example");
            var mine = await new LorvinoService(me).CreateRemoteLorvinoAsync("2", DesktopPrivacyLevel.Public, default, "Mine");
            await ShowHomeAsync(3);

            // The card's menu offers a copy of a downloaded presentation (not "Mine") to the owner and editors only.
            var viewed = store.LorvinoDescriptors.Single(d => d.Title == "Theirs");
            // Only the viewed presentation is marked downloaded. The cards read this descriptor,
            // so the change shows in CanMakeACopy.
            viewed.IsDownloaded = true;
            // Ordered by title: Deck gives true (local and owned), Mine gives false (not
            // downloaded), and Theirs gives false (downloaded, but a is only a viewer).
            Assert.Equal(new[] { true, false, false }, list.LorvinoThumbnailItems.OrderBy(card => card.LorvinoDescriptor.Title)
                .Select(card => ((LorvinoCardViewModel)card).CanMakeACopy));

            // A copy made while "My presentations" is selected lists every presentation, and the sidebar selects none.
            filters.SelectedFilter = filters.LorvinoOwnershipFilters[1];
            var copier = new PitchLorvinoCopier(null, store, provider, list, fakes, fakes, logging);
            var copy = await copier.MakeACopyAsync(original);
            // After the copy, the ownership filter is cleared, so every presentation is listed.
            Assert.Null(filters.SelectedFilter);
            Assert.Equal("<deck/>", await store.GetLorvinoXmlContent(copy.Lid));
            Assert.Equal(4, store.LorvinoDescriptors.Count);
            // The copy is the first card in the list.
            Assert.Same(copy, list.LorvinoThumbnailItems.First().LorvinoDescriptor);

            var lorvinos = new LorvinoService(me);
            // The sync manager works as account a, so deletions also reach the server.
            var remover = new PitchLorvinoRemover(new LorvinoDescriptorSyncManager(lorvinos, store, fakes, null), null, store, null, list,
                null, fakes, null, fakes, home, home, fakes, home, logging);
            await remover.DeleteLorvinoAsync(list.LorvinoThumbnailItems.Single(card => card.LorvinoDescriptor.Oid == mine.Oid));
            await remover.DeleteLorvinoAsync(list.LorvinoThumbnailItems.Single(card => card.LorvinoDescriptor == copy));
            Assert.Equal(new[] { "Deck", "Theirs" }, Titles(card => true));
            // The deleted "Mine" is gone online as well; a's online list keeps only the one shared
            // with a.
            Assert.Equal(new[] { shared.Oid }, (await lorvinos.GetRemoteLorvinosAsync()).Select(r => r.Oid));

            // A presentation shared with the user cannot be deleted online, so it stays.
            await remover.DeleteLorvinoAsync(list.LorvinoThumbnailItems.Single(card => card.LorvinoDescriptor == viewed));
            // Deleting the viewer's presentation leaves both stored descriptors in place.
            Assert.Equal(2, store.LorvinoDescriptors.Count);
        }

        [Fact]
        public async Task ANewFolderStartsInRenameModeAndIsListedAfterARestart()
        {
            // A new folder is expected to start in rename mode and to open the sidebar.
            filters.NewFolder();
            var folder = filters.OfType<LorvinoFilterViewModelFolder>().Single();
            Assert.True(folder.IsRenaming && home.IsSidebarOpen);
            // The name is given with spaces around it; the reloaded folder is expected to carry
            // "Plans" without them.
            await filters.CompleteRenamingAsync(folder, " Plans ");
            Assert.False(folder.IsRenaming);

            // After a restart, signing in lists the folder kept on this computer.
            var restarted = new PitchLorvinoFilterListViewModel(new FolderStore(new Paths(root), new RobustFileManager()), fakes, fakes, null, null,
                fakes, fakes, fakes);
            // The authentication event is what makes the new filter list read the folders kept on
            // disk.
            fakes.Authentication.OnNext(new AuthenticationResult(AuthenticationEvent.UserAuthenticated, true));
            await WaitAsync(() => restarted.OfType<LorvinoFilterViewModelFolder>().Any());
            var listed = restarted.OfType<LorvinoFilterViewModelFolder>().Single();
            // Same Fid and the trimmed name.
            Assert.Equal((folder.Fid, "Plans"), (listed.Fid, listed.FolderName));
        }

        [Fact]
        public async Task OnboardingPopupShowsUntilClosedAndTheCloseIsKeptLocallyAndOnline()
        {
            // With nothing saved locally or online yet, onboarding starts enabled.
            await onboarding.UpdateOnboardingEnabledAsync();
            Assert.True(onboarding.IsOnboardingEnabled);
            var descriptor = new LorvinoDescriptor(Lid.Create("welcome")) { OwnerId = UserId.Create("211651161") };
            // For this descriptor the factory is expected to return the onboarding card, whose
            // popup is visible while onboarding is enabled.
            var card = (PitchOnboardingLorvinoCardViewModel)cardFactory.Create(new LorvinoCardViewModelCreationArgs(descriptor));
            Assert.True(card.IsPopupVisible);

            // Closing the popup disables onboarding at once. The server setting is written
            // asynchronously, so the check below polls for it.
            card.ClosePopup();
            Assert.False(card.IsPopupVisible);
            Assert.False(onboarding.IsOnboardingEnabled);
            var settings = new UserSettingsService(me);
            await WaitAsync(() => settings.GetUserSettingsAsync().Result.Contains("\"HIDE_DESKTOP_ONBOARDING_POPUP\":true"));

            // On another computer (nothing kept locally) the server's flag keeps it closed.
            var elsewhere = CreateOnboarding(new Paths(Path.Combine(root, "elsewhere")));
            await elsewhere.UpdateOnboardingEnabledAsync();
            Assert.False(elsewhere.IsOnboardingEnabled);
        }

        /// <summary>
        /// The settings storage pairs account a's server-side user settings with a local file under
        /// the given paths.
        /// </summary>
        private PitchOnboardingProvider CreateOnboarding(IUserStoragePathProvider paths)
        {
            return new PitchOnboardingProvider(new EditorUserSettingsStorage(new UserSettingsService(me), paths, new RobustFileManager()), fakes);
        }

        private FluentRequestFactory SignIn(string email)
        {
            var tokens = new ServiceTokenStore();
            var requests = new FluentRequestFactory(tokens, server.BaseUrl.ToString());
            requests.Create(HttpMethod.Post, "api/users").WithJson(new { Email = email, Password = "pw", FirstName = email.Substring(0, 1) }).SendAsync().Wait();
            var session = new UserService(requests).LoginAsync(email, "pw", default).Result;
            tokens.SessionToken = session.SessionToken;
            tokens.CsrfToken = session.CsrfToken;
            return requests;
        }

        /// <summary>
        /// Saves the descriptor with its title, then "&lt;deck/&gt;" as its content, so copies can
        /// be compared with it.
        /// </summary>
        private async Task<LorvinoDescriptor> CreateLocalAsync(string title)
        {
            var descriptor = await store.CreateNewLocalLorvino();
            descriptor.Title = title;
            await store.SaveLorvinoDescriptorAsync(descriptor);
            await store.SaveLorvinoXmlAsync(descriptor.Lid, "<deck/>");
            return descriptor;
        }

        /// <summary>
        /// Activates the home screen, waits for exactly cardCount cards, and checks that the list
        /// became the active item.
        /// </summary>
        private async Task ShowHomeAsync(int cardCount)
        {
            await ((IActivate)home).ActivateAsync();
            await WaitAsync(() => list.LorvinoThumbnailItems.Count == cardCount);
            Assert.Same(list, home.ActiveItem);
        }

        /// <summary>
        /// Sorted titles of the cards that pass the predicate, so assertions do not depend on card
        /// order.
        /// </summary>
        private string[] Titles(Func<ILorvinoCardViewModel, bool> which)
        {
            return list.LorvinoThumbnailItems.Where(which).Select(card => card.LorvinoDescriptor.Title).OrderBy(t => t).ToArray();
        }

        /// <summary>
        /// Polls every 25 ms up to 200 times, about five seconds. The final check runs the
        /// condition once more, so a success on the last step still passes.
        /// </summary>
        private static async Task WaitAsync(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
            {
                await Task.Delay(25);
            }

            Assert.True(condition());
        }

        /// <summary>
        /// The Pitch store, whose load can be held before the presentations after the first few.
        /// </summary>
        private class HeldStore : PitchLorvinoStore
        {
            /// <summary>
            /// Counts descriptor reads across every load by this instance; it is never reset.
            /// </summary>
            private int read;

            public HeldStore(IUserStoragePathProvider paths, Fakes fakes, IStructuredLogging logging)
                : base(fakes, new FileManager(), new SerializationHelper(), null, null, paths, null, logging, new KeyGenerator(),
                    new RobustFileManager(), null, new LorvinoDescriptorFactory(fakes))
            {
            }

            /// <summary>
            /// The default of int.MaxValue means no read is ever held.
            /// </summary>
            public int HoldAfter { get; set; } = int.MaxValue;

            /// <summary>
            /// One shared task: once set, every held read and every later read that would be held
            /// continue immediately.
            /// </summary>
            public TaskCompletionSource<bool> Release { get; } = new TaskCompletionSource<bool>();

            /// <summary>
            /// A held read returns Release.Task and skips the base hook. For example, with
            /// HoldAfter 5, reads one to five call the base and reads six onward wait.
            /// </summary>
            public override Task BeforeLoadingLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor, string lorvinoFullPath) =>
                ++read > HoldAfter ? Release.Task : base.BeforeLoadingLorvinoDescriptor(lorvinoDescriptor, lorvinoFullPath);
        }

        /// <summary>
        /// Places everything under one root: a subfolder per Lid, and temporary files with random
        /// names directly in the root.
        /// </summary>
        private class Paths : IUserStoragePathProvider
        {
            public Paths(string root) => LorvinoStorageRoot = root;
            public string LorvinoStorageRoot { get; }
            public string GetLorvinoFilesRootPath(Lid lid) => Path.Combine(LorvinoStorageRoot, lid.Value);
            public string GetPrezisContentPath() => LorvinoStorageRoot;
            public TemporaryFile GetTemporaryFile() => new TemporaryFile(Path.Combine(LorvinoStorageRoot, Guid.NewGuid().ToString("N")));
        }

        /// <summary>
        /// Inert implementations: the observables never emit, the connection always reports online,
        /// no child window is ever open, log calls are dropped, and sync commands do nothing.
        /// </summary>
        private class Fakes : ViewModelFakes, IPitchPreferencesDataStorage, IConnectionHealthChecker, IChildWindowStatusMonitor, ILogger, ISyncManager
        {
            public bool IsSidebarOpened() => false;
            public void SaveSidebarState(bool isOpened) { }
            public bool IgnoreDeltaUpdates { get; set; }
            public IObservable<bool> IgnoreDeltaUpdatesInitialized => Observable.Never<bool>();
            public IDisposable Subscribe(IObserver<SessionData> observer) => Observable.Never<SessionData>().Subscribe(observer);
            public IDisposable Subscribe(IObserver<UserAccount> observer) => Observable.Never<UserAccount>().Subscribe(observer);

            public bool IsOnline => true;
            public IObservable<bool> StatusChanged => Observable.Never<bool>();

            public IObservable<WindowId> ChildWindowOpened => Observable.Never<WindowId>();
            public IObservable<WindowId> ChildWindowClosed => Observable.Never<WindowId>();
            public bool IsAnyChildWindowOpened => false;

            public void Info(LogType logType, string message) { }
            public void Error(LogType logType, string message) { }
            public void Fatal(LogType logType, string message) { }
            public IObservable<bool> SyncStatusChanged => Observable.Never<bool>();
            public void AddPriorityCommand(ISyncCommand command) { }
            public void PerformSynchronization() { }
        }
    }
}
