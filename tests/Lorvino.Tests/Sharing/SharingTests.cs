/*
 * Runs the sharing features end to end against a local BackendServer. The constructor registers
 * two users, signs in the first, creates a public remote item for that user, and wires a Caliburn
 * SimpleContainer with the program's share, link and privacy services and view models, which
 * IoC.GetInstance then exposes. Host implements several small platform interfaces at once and is
 * registered for each of them. UserDisplayer replaces modal windows with queued answers, each
 * running the test's script against the dialog's view model; a failing answer closes the dialog,
 * and Dispose rethrows that failure. The signed-in identity lives in the shared token store, so
 * SignIn switches the user for every service built on requests.
 */
using System;
using System.Collections.Generic;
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
using JalleRio.Windows.Common.Services.Interfaces.Pitch;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Utils.Logging;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Dialogs;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Utils.App;
using JalleRio.Windows.Logging;
using JalleRio.Windows.Services.Fluent;
using JalleRio.Windows.Services.Services;
using Lorvino.Backend;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.Utils;
using Lorvino.Pitch.Utils.App;
using Lorvino.Pitch.Utils.Cef.ServiceProviders;
using Lorvino.Pitch.Utils.Lorvino;
using Lorvino.Pitch.ViewModels.Dialogs;
using Lorvino.Tests.Core;
using Xunit;

namespace Lorvino.Tests.Sharing
{
    /// <summary>
    /// Sharing through the program's own dialogs and view models against the backend stand-in; the
    /// dialog displayer is the program's, with the user's answers in place of the WPF windows.
    /// </summary>
    public class SharingTests : IDisposable
    {
        /// <summary>
        /// xUnit builds the class once per test, so each test gets a fresh server, which Dispose
        /// stops.
        /// </summary>
        private readonly BackendServer server = new BackendServer();
        private readonly ServiceTokenStore tokens = new ServiceTokenStore();
        private readonly FluentRequestFactory requests;
        private readonly Host host = new Host();
        private readonly UserDisplayer displayer;
        private readonly LorvinoDescriptor lorvino;

        public SharingTests()
        {
            // Started first, because every request below goes to it.
            server.Start();
            requests = new FluentRequestFactory(tokens, server.BaseUrl.ToString());
            // Both users get the same password, which SignIn relies on.
            foreach (var email in new[] { "a@x.example", "b@x.example" })
            {
                requests.Create(HttpMethod.Post, "api/users").WithJson(new { Email = email, Password = "pw", FirstName = email.Substring(0, 1) }).SendAsync().Wait();
            }

            // Signing in the first user makes that user the owner of the item created next.
            SignIn("a@x.example");
            host.UserAccount = new UserService(requests).GetUserAccountAsync(default).Result;
            // The remote item's oid comes from the server; the local descriptor carries it
            // together with a fixed lid.
            var oid = new LorvinoService(requests).CreateRemoteLorvinoAsync("2", DesktopPrivacyLevel.Public).Result.Oid;
            lorvino = new LorvinoDescriptor(Lid.Create("l1")) { Oid = oid, Title = "Deck", PrivacyLevel = DesktopPrivacyLevel.Public };

            var logging = new StructuredLogging(host);
            var container = new SimpleContainer();
            // Host answers each of these interfaces, so they are all registered as the same
            // instance.
            foreach (var type in new[] { typeof(ILocalizationManager), typeof(ITranslationManager), typeof(ISchedulerHelper), typeof(IConnectionHealthChecker), typeof(IChildWindowStatusMonitor), typeof(IClipboard) })
            {
                container.RegisterInstance(type, null, host);
            }

            // Built before the container chain because it is registered under both dialog
            // interfaces.
            displayer = new UserDisplayer(host, new PitchViewModelFactory(), new ShareLoggingHelper(logging), logging, new FluentMessageBoxFactory(host));
            // Services are single instances over the shared request factory, while stores and view
            // models are registered per request, so each IoC.Get builds a new one.
            container.Instance<I18n>(host.I18n).Instance<IStructuredLogging>(logging).Instance<IPitchProductCapabilities>(new PitchProductCapabilities(host))
                .Instance<IDialogDisplayer>(displayer).Instance<IPitchDialogDisplayer>(displayer).Instance<ILorvinoService>(new LorvinoService(requests))
                .Instance<IPitchLinkService>(new PitchLinkService(requests)).Instance<IPitchShareService>(new PitchShareService(requests))
                .Instance<IShareLoggingHelper>(new ShareLoggingHelper(logging)).Instance<IPitchViewModelFactory>(new PitchViewModelFactory())
                .PerRequest<ILorvinoContactListStore, PitchLorvinoContactListStore>().PerRequest<IShareService, ShareService>()
                .PerRequest<ICollaboratorListViewModel, Collaborators>().PerRequest<IPitchShareDialogViewModel, PitchShareDialogViewModel>()
                .PerRequest<IPitchLinkSetupDialogViewModel, PitchLinkSetupDialogViewModel>().PerRequest<IPitchLinkListViewModel, PitchLinkListViewModel>()
                .PerRequest<IPitchLinkDetailsViewModelFactory, PitchLinkDetailsViewModelFactory>()
                .PerRequest<IPitchLinkDetailsDialogViewModel, PitchLinkDetailsDialogViewModel>()
                .PerRequest<IPitchPrivacyDialogViewModel, PitchPrivacyDialogViewModel>();
            // IUriNavigator is registered with a null instance, so anything resolving it receives
            // null.
            container.Instance<IFluentRequestFactory>(requests).RegisterInstance(typeof(IUriNavigator), null, null);
            // Caliburn's static IoC is pointed at this container, so view models that resolve
            // their own parts through IoC get these registrations.
            IoC.GetInstance = container.GetInstance;
        }

        public void Dispose()
        {
            server.Dispose();
            // A failure caught inside a dialog answer is rethrown here, after the server stops, so
            // an assert inside a dialog still fails the test.
            if (displayer.Failure != null)
            {
                throw displayer.Failure;
            }
        }

        [Fact]
        public async Task AddedCollaboratorIsListedAndRemoved()
        {
            // The container builds the Collaborators subclass; the cast exposes the program's
            // type.
            var list = (PitchCollaboratorListViewModel)IoC.Get<ICollaboratorListViewModel>();
            Assert.True(await list.InitializeCollaboratorList(lorvino, false));
            // The lookup ignores the case of the address.
            Assert.Equal("b@x.example", list.GetLorvinoContact("B@x.example").Email); // the contact list, through PitchLorvinoContactListStore
            Assert.False(list.CanInviteForComment); // the licence is expired

            list.UserToAdd = "b@x.example";
            await list.InviteCollaborator();
            // The owner plus the invited user make two.
            Assert.Equal(2, list.NumberOfCollaborators);

            // Re-initializing reloads from the server, so the role checked is the stored one.
            Assert.True(await list.InitializeCollaboratorList(lorvino, false));
            var added = list.CollaboratorItems.Single(item => item.Email == "b@x.example");
            // An invited user starts as an editor.
            Assert.Equal(ContributionType.Editor, added.ContributionType);
            Assert.Equal(RemoveCollaboratorResult.Success, await list.RemoveCollaboratorFromLorvino(added));
            Assert.True(await list.InitializeCollaboratorList(lorvino, false));
            // Only the owner remains.
            Assert.Equal(new[] { "a@x.example" }, list.CollaboratorItems.Select(item => item.Email));
        }

        [Fact]
        public async Task EachRefusalOfTheServerShowsItsMessage()
        {
            var list = (PitchCollaboratorListViewModel)IoC.Get<ICollaboratorListViewModel>();
            await list.InitializeCollaboratorList(lorvino, false);
            list.UserToAdd = "c@x.example";
            await list.InviteCollaborator();
            // An address with no account fails the invite; its row goes to delayed removal, which
            // Collaborators records instead of running.
            var stranger = ((Collaborators)list).LeavingRows.Single();
            Assert.Equal(("c@x.example", false), (stranger.Email, stranger.IsLorvinoUser));
            Assert.NotNull(stranger.ErrorMessage);
            // The count stays at the owner alone.
            Assert.Equal(1, list.NumberOfCollaborators);

            list.UserToAdd = "b@x.example";
            await list.InviteCollaborator();
            var added = list.CollaboratorItems.First(item => item.Email == "b@x.example");
            await list.ChangeCollaboratorPermissions(added, ContributionType.Commenter);
            // The change is refused, so the role stays Editor and the row carries an error.
            Assert.Equal(ContributionType.Editor, added.ContributionType);
            Assert.NotNull(added.ErrorMessage); // no pro permission

            // With the server stopped the invite cannot reach it, and the list shows its general
            // failure message.
            server.Stop();
            list.UserToAdd = "b@x.example";
            await list.InviteCollaborator();
            Assert.True(list.InviteCollaboratorFailedMessageVisible);
        }

        [Fact]
        public async Task LeavingThePresentationReportsChangedPermissions()
        {
            // The owner adds the second user first, so after the switch that user opens the share
            // dialog as a collaborator.
            new PitchShareService(requests).AddCollaboratorAsync(lorvino.Oid, "b@x.example").Wait();
            SignIn("b@x.example");
            // First answer, for the share dialog: it waits until initialization ends, then the
            // current user removes itself.
            displayer.Answers.Enqueue(async dialog =>
            {
                var share = (PitchShareDialogViewModel)dialog;
                await Until(() => !share.InitializingSharingDialog);
                var collaborators = (PitchCollaboratorListViewModel)share.CollaboratorListViewModel;
                await collaborators.RemoveCollaboratorFromLorvino(collaborators.CollaboratorItems.Single(item => item.IsCurrentUser));
            });
            // The next dialog shown is a message box, which is accepted.
            displayer.Answers.Enqueue(dialog => Answer(() => ((MessageBoxViewModel)dialog).Accept()));

            var result = await displayer.ShowShareDialogInMainWindowAsync(lorvino, ShareSection.Pitch);
            Assert.Equal(ShareDialogUserAction.PermissionsChanged, result.Action);
            // After leaving, the second user can no longer read the collaborators, and the service
            // returns null.
            Assert.Null(await new PitchShareService(requests).GetCollaboratorsAsync(lorvino.Oid));
        }

        [Fact]
        public async Task LinkFromTheEditorIsCreatedRenamedAndRevoked()
        {
            var links = new PitchLinkService(requests);
            displayer.Answers.Enqueue(async dialog =>
            {
                var setup = (PitchLinkSetupDialogViewModel)dialog;
                var list = (PitchLinkListViewModel)setup.LinkList;
                await Until(() => !list.Initializing);
                // Creating a link shows a details dialog, answered by the second queued answer.
                await list.CreateAsync();
                var link = list.Links.Single();
                // Copying puts the link's URL on Host, which is checked after the dialogs close.
                link.CopyLink();
                // Editing shows the details dialog again, answered by the third answer.
                await link.EditAsync();
                Assert.Equal("renamed", (await links.GetLinksAsync(lorvino.Oid)).Single().Name);
                // Revoking shows a message box, accepted by the fourth answer.
                await list.RevokeAsync(link);
                Assert.False(list.HasLinks);
                // Done closes the setup dialog, so the show call in the test can return.
                setup.Done();
            });
            displayer.Answers.Enqueue(dialog =>
            {
                var details = (PitchLinkDetailsDialogViewModel)dialog;
                Assert.True(details.IsUpgradeAvailable); // analytics need a licence
                details.Name = "first";
                return details.AcceptChangesAsync();
            });
            displayer.Answers.Enqueue(dialog =>
            {
                var details = (PitchLinkDetailsDialogViewModel)dialog;
                Assert.Equal("first", details.Name);
                details.Name = "renamed";
                return details.AcceptChangesAsync();
            });
            displayer.Answers.Enqueue(dialog => Answer(() => ((MessageBoxViewModel)dialog).Accept()));

            // Opens the link setup dialog; the dialogs its answer causes use up the queued answers
            // in order.
            await new ShareProviderFactory(displayer, null) { LorvinoDescriptor = lorvino }.LaunchExternalShareViaLinkDialog(); // as the editor calls it
            // The copied URL has a single path segment after view/ and ends in a slash.
            Assert.Matches("^https://presentations.example/view/[^/]+/$", host.Copied);
            Assert.Empty(await links.GetLinksAsync(lorvino.Oid));
        }

        [Fact]
        public async Task AppliedPrivacyReachesTheServer()
        {
            displayer.Answers.Enqueue(async dialog =>
            {
                var privacy = (PitchPrivacyDialogViewModel)dialog;
                // Choosing private here becomes OnlyLorvinoOwner on the descriptor, as checked
                // below.
                await privacy.ApplyNewPrivacyAsync(OnlinePrivacyLevels.Private);
                Assert.False(privacy.HasError);
                // Closing lets the displayer's ShowModal return to the functionality.
                privacy.Close();
            });
            await new PitchLorvinoPrivacyFunctionality(displayer, new StructuredLogging(host)).PrivacySettingAsync(lorvino);
            Assert.Equal(DesktopPrivacyLevel.OnlyLorvinoOwner, lorvino.PrivacyLevel);
            // Reads the stored items as the owner; the JSON shows the new privacy.
            var stored = await requests.Create(HttpMethod.Get, "api/lorvinos").WithAuth().SendAsync();
            Assert.Contains("\"Privacy\":\"private\"", stored.ReadString());

            SignIn("b@x.example"); // not a collaborator: the server refuses
            // Taken straight from the container, outside any dialog, so no answer is used.
            var refused = (PitchPrivacyDialogViewModel)IoC.Get<IPitchPrivacyDialogViewModel>();
            await refused.InitializeAsync(lorvino, false);
            await refused.ApplyNewPrivacyAsync(OnlinePrivacyLevels.Public);
            // The failure flag shows, and the setting stays at the earlier Private.
            Assert.True(refused.FailedToModifyVisible);
            Assert.Equal(OnlinePrivacyLevels.Private, refused.PrivacySetting);
        }

        /// <summary>
        /// Wraps a synchronous answer as a completed task for the answer queue.
        /// </summary>
        private static Task Answer(System.Action action)
        {
            action();
            return Task.CompletedTask;
        }

        private static async Task Until(Func<bool> condition)
        {
            // Polls every 10 ms up to 500 times, about five seconds, and returns without error
            // even if the condition never held.
            for (var i = 0; i < 500 && !condition(); i++)
            {
                await Task.Delay(10);
            }
        }

        private void SignIn(string email)
        {
            // Both tokens in the shared store are replaced, so every service on requests now acts
            // as this user.
            var session = new UserService(requests).LoginAsync(email, "pw", default).Result;
            tokens.SessionToken = session.SessionToken;
            tokens.CsrfToken = session.CsrfToken;
        }

        /// <summary>
        /// The program's dialog displayer; each dialog it shows gets the next answer of the user.
        /// </summary>
        private class UserDisplayer : PitchDialogDisplayer
        {
            public UserDisplayer(Host host, IPitchViewModelFactory factory, IShareLoggingHelper shareLogging, IStructuredLogging logging, IFluentMessageBoxFactory boxes)
                : base(host, host, factory, shareLogging, logging, boxes, host, new DialogStackViewModel())
            {
            }

            public Queue<Func<object, Task>> Answers { get; } = new Queue<Func<object, Task>>();

            public Exception Failure { get; private set; }

            /// <summary>
            /// As a modal window, returns once the user has answered.
            /// </summary>
            protected override void ShowModal(object viewModel, WindowId parentWindowId)
            {
                // Dequeue throws when no answer is queued, so each dialog a test expects needs its
                // own answer.
                var answer = Answers.Dequeue();
                try
                {
                    // The answer runs on the thread pool while ShowModal blocks until it finishes,
                    // as a modal window would; dialogs shown from within an answer take the next
                    // answers.
                    Task.Run(() => answer(viewModel)).Wait();
                }
                catch (AggregateException failure)
                {
                    // The failure is kept for Dispose, and the view model's parameterless Close is
                    // invoked through reflection so the caller sees the dialog closed.
                    Failure = failure;
                    viewModel.GetType().GetMethod("Close", Type.EmptyTypes).Invoke(viewModel, null);
                }
            }
        }

        /// <summary>
        /// The list of the share dialog; WPF's dispatcher does not run here, so rows due to go are
        /// only noted.
        /// </summary>
        private class Collaborators : PitchCollaboratorListViewModel
        {
            public Collaborators(IPitchShareService shareService, IConnectionHealthChecker connectionHealthChecker, IChildWindowStatusMonitor childWindows,
                I18n i18n, ILorvinoContactListStore contacts, IDialogDisplayer dialogDisplayer, IStructuredLogging logging, IPitchProductCapabilities capabilities)
                : base(shareService, connectionHealthChecker, childWindows, i18n, contacts, dialogDisplayer, logging, capabilities)
            {
            }

            public List<LorvinoCollaboratorItem> LeavingRows { get; } = new List<LorvinoCollaboratorItem>();

            /// <summary>
            /// Rows are only recorded, never removed, so a failed invite stays visible to the test.
            /// </summary>
            public override void RemoveCollaboratorWithDelay(LorvinoCollaboratorItem collaboratorItem) => LeavingRows.Add(collaboratorItem);
        }

        /// <summary>
        /// One object answering the platform interfaces: always online, no child windows, an
        /// account stream that never emits, a clipboard that keeps the last text, and a logger that
        /// discards everything.
        /// </summary>
        private class Host : ViewModelFakes, IObservable<UserAccount>, IConnectionHealthChecker, IChildWindowStatusMonitor, IClipboard, ILogger
        {
            public string Copied { get; private set; }
            public bool IsOnline => true;
            public IObservable<bool> StatusChanged => Observable.Never<bool>();
            public IObservable<WindowId> ChildWindowOpened => Observable.Never<WindowId>();
            public IObservable<WindowId> ChildWindowClosed => Observable.Never<WindowId>();
            public bool IsAnyChildWindowOpened => false;
            public IDisposable Subscribe(IObserver<UserAccount> observer) => Observable.Never<UserAccount>().Subscribe(observer);
            public void SetText(string text) => Copied = text;
            public void Info(LogType logType, string message) { }
            public void Error(LogType logType, string message) { }
            public void Fatal(LogType logType, string message) { }
        }
    }
}
