/*
 * Builds the real login, authenticator, preference storage, key-value store, update manager and
 * main shell over a BackendServer started in the constructor. It also uses a per-instance
 * temporary directory that Dispose removes. The tests drive a successful sign-in, refused
 * sign-ins, migration of old licence keys, and the background update. Time is steered through
 * Fakes: its TestScheduler fires only when advanced, UI work runs inline, and the last scheduled
 * task is kept so that a test can await it. The Displayer subclass records which expiry dialogs
 * the shell asks for.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Logging;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Utils.Preferences;
using JalleRio.Windows.Core.Utils.Threading;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Services.Fluent;
using JalleRio.Windows.Services.Services;
using Lorvino.Backend;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils;
using Lorvino.Pitch.Utils.Cef.ServiceProviders;
using Lorvino.Pitch.Utils.Update;
using Lorvino.Pitch.ViewModels;
using Lorvino.Pitch.ViewModels.Dialogs;
using Lorvino.Tests.Core;
using Lorvino.Tests.Presenting;
using Microsoft.Reactive.Testing;
using Squirrel;
using Xunit;

namespace Lorvino.Tests.Account
{
    /// <summary>
    /// The start page's sign-in through the authenticator and the stored preferences against the backend
    /// stand-in (whose licence is always expired), with the main shell showing the expiry dialog and
    /// starting the background update.
    /// </summary>
    public class SignInTests : IDisposable
    {
        /// <summary>
        /// The server has to be started before its BaseUrl is handed to the request factory.
        /// </summary>
        private readonly BackendServer server = new BackendServer();
        /// <summary>
        /// The "N" format makes a 32-hex-digit name without dashes. The directory is only created
        /// by a test that needs it.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "signin-" + Guid.NewGuid().ToString("N"));
        private readonly ViewModelFakes texts = new ViewModelFakes();
        /// <summary>
        /// The same token store goes to the request factory and twice into the authenticator; tests
        /// compare its SessionToken with the stored session data.
        /// </summary>
        private readonly ServiceTokenStore tokens = new ServiceTokenStore();
        /// <summary>
        /// A single Fakes object implements every scheduling, health, logging, registry and path
        /// interface the constructors need.
        /// </summary>
        private readonly Fakes fakes;
        private readonly PreferencesStorage storage;
        private readonly PitchPreferencesDataStorage preferences;
        private readonly PitchUserAuthenticator authenticator;
        private readonly PitchLoginViewModel login;
        private readonly PitchMainShellViewModel shell;
        private readonly ClientKeyValueStore keyValues;
        private readonly Displayer displayer;
        private readonly PitchAutoUpdaterManager updates;

        public SignInTests()
        {
            server.Start();
            fakes = new Fakes(root);
            var requests = new FluentRequestFactory(tokens, server.BaseUrl.ToString());
            // Registers the account on the backend. Wait blocks because a constructor cannot
            // await; every test starts with this account existing and "pw" as its password.
            requests.Create(HttpMethod.Post, "api/users").WithJson(new { Email = "a@x.example", Password = "pw", FirstName = "A" }).SendAsync().Wait();
            storage = new PreferencesStorage(() => fakes);
            preferences = new PitchPreferencesDataStorage(storage, fakes);
            // The authenticator shares preferences and tokens with the rest of the graph, so that
            // sign-in and sign-out show up in both.
            authenticator = new PitchUserAuthenticator(new UserService(requests), preferences, null, tokens, new Fake<ILorvinoStore>().Object, null,
                new CancellationCoordinator(), null, null, tokens, fakes, fakes);
            login = new PitchLoginViewModel(texts, null, fakes, null, authenticator, null, null, null, null);
            // Later reads key "k" from the localstorage.json file the test writes into root.
            keyValues = new ClientKeyValueStore(new FileManager(), null, new SerializationHelper(), fakes, authenticator, null);
            // The displayer and the shell share one dialog stack, so the shell's
            // IsAnyDialogVisible sees the dialogs the Displayer opens.
            var dialogs = new DialogStackViewModel();
            displayer = new Displayer(texts, authenticator, dialogs);
            // Releases reports a newer release whose download never finishes, so an update that
            // has started stays in progress.
            updates = new PitchAutoUpdaterManager(new CancellationCoordinator(), new PitchApplicationUpdater(new Releases(), null, new FileManager(), fakes),
                displayer, preferences, fakes, null, fakes, fakes, null, null, null);
            // The StartViewModel wrapping login is the shell's start screen, which stays active
            // while the licence is expired.
            shell = new PitchMainShellViewModel(null, new StartViewModel(login), null, fakes, authenticator, null, fakes, null, null,
                displayer, updates, fakes, null, dialogs, null, preferences, null, null, fakes, null, null, null, null);
        }

        /// <summary>
        /// The authenticator is disposed before the server is stopped. The temporary directory is
        /// deleted recursively only if a test created it.
        /// </summary>
        public void Dispose()
        {
            authenticator.Dispose();
            server.Dispose();
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public async Task SignInStoresTheAccountAndLeadsToTheExpiredLicenceDialogSignOutClearsIt()
        {
            // The shell is activated before sign-in; the later asserts depend on it reacting to
            // the licence that the sign-in brings.
            await ((IActivate)shell).ActivateAsync(CancellationToken.None);

            Directory.CreateDirectory(root);
            // After sign-in, the key-value store is expected to return "v" for "k" from this file.
            File.WriteAllText(Path.Combine(root, "localstorage.json"), "{\"k\":\"v\"}");
            // The surrounding spaces must be trimmed, as the email assert below checks.
            login.Email = " a@x.example ";
            login.Password = "pw";
            await login.Login();

            Assert.Equal("a@x.example", preferences.UserAccount.Email);
            Assert.Contains("a@x.example", (string)storage.GetSecureValue(PreferencesStorageKeys.UserAccountJsonKey));
            Assert.Equal(preferences.SessionData.SessionToken, tokens.SessionToken);
            Assert.Equal("v", await keyValues.GetValueFromStore("k"));
            // Assert.Single both checks that exactly one dialog was shown and returns it.
            var dialog = Assert.Single(displayer.Shown);
            Assert.True(dialog.IsDisplayedAtLogin && dialog.IsSingleUserLicense && dialog.IsContinueEnabled && dialog.IsUpgradeSingleUserLicenseEnabled);
            Assert.False(shell.IsLoggedIn);
            Assert.IsType<StartViewModel>(shell.ActiveItem);

            // Refreshed after 30 minutes: still expired, and the open dialog is not shown again.
            fakes.Timer.AdvanceBy(TimeSpan.FromMinutes(30).Ticks);
            // Advancing the scheduler only starts the refresh; Fakes keeps its task in LastTask,
            // which is awaited here before counting dialogs.
            await fakes.LastTask;
            Assert.Single(displayer.Shown);

            // Once it is closed, Check again shows it anew.
            dialog.Close();
            // Closing finishes asynchronously, so the loop polls up to 100 times 20 ms (2 seconds)
            // for the dialog stack to empty. A timeout is not asserted here; it shows up in the
            // count below.
            for (var i = 0; i < 100 && shell.DialogStackViewModel.IsAnyDialogVisible; i++)
            {
                await Task.Delay(20);
            }

            dialog.CheckLicense();
            // Polls up to 100 times 50 ms (5 seconds) for the second dialog.
            for (var i = 0; i < 100 && displayer.Shown.Count < 2; i++)
            {
                await Task.Delay(50);
            }

            Assert.Equal(2, displayer.Shown.Count);

            // Signing out must clear the account, the session, the secure account JSON and the
            // token store.
            await authenticator.LogoutAsync();
            Assert.Null(preferences.UserAccount);
            Assert.Null(preferences.SessionData);
            Assert.Null((string)storage.GetSecureValue(PreferencesStorageKeys.UserAccountJsonKey));
            Assert.Null(tokens.SessionToken);
        }

        [Fact]
        public async Task AWrongPasswordOrAnEmptyFieldIsRefusedAndNothingIsStored()
        {
            login.Email = "a@x.example";
            login.Password = "wrong";
            // A wrong password gives the LoginFailed key and empties the password field.
            await login.Login();
            Assert.Equal("LoginFailed", login.ErrorMessage);
            Assert.Equal(string.Empty, login.Password);

            login.Email = "";
            login.Password = "pw";
            // An empty email is refused with LoginFieldsMissing, even with the right password.
            await login.Login();
            Assert.Equal("LoginFieldsMissing", login.ErrorMessage);

            Assert.Null(preferences.UserAccount);
            Assert.Null(preferences.SessionData);
            Assert.Null((string)storage.GetSecureValue(PreferencesStorageKeys.SessionTokenKey));
            // Neither failure stores anything or shows a dialog.
            Assert.Empty(displayer.Shown);
        }

        [Fact]
        public async Task TheOldPitchLicenceKeysAreMigratedAndAnExpiredTrialGetsTheTrialDialog()
        {
            // The account JSON holds only an email; the licence has to come from the three old
            // flags, stored as the string "True".
            storage.StoreSecure(PreferencesStorageKeys.UserAccountJsonKey, "{\"Email\":\"a@x.example\"}");
            storage.StoreSecure(PreferencesStorageKeys.OldPitchIsValidKey, "True");
            storage.StoreSecure(PreferencesStorageKeys.OldPitchIsInTrial, "True");
            storage.StoreSecure(PreferencesStorageKeys.OldPitchIsPitchExpired, "True");
            // Initialize is expected to turn the old flags into an enabled, expired trial licence
            // with the create feature.
            preferences.Initialize();
            var licence = preferences.UserAccount.EffectiveLicenseInformation;
            Assert.True(licence.IsEnabled && licence.IsInTrial && licence.IsExpired && licence.Features.IsPitchCreate);

            // An expired trial goes to the trial dialog, which is counted in Trials, not to the
            // licence-expired dialog.
            await shell.HandleLicenseUpdatedAsync(preferences.UserAccount);
            Assert.Equal(1, displayer.Trials);
            Assert.Empty(displayer.Shown);

            // Saving the account removes the old trial key.
            preferences.SaveUserAccount();
            Assert.Null((string)storage.GetSecureValue(PreferencesStorageKeys.OldPitchIsInTrial));
        }

        [Fact]
        public async Task TheShellStartsTheBackgroundUpdateAndTheWindowDoesNotCloseWhileItRuns()
        {
            await ((IActivate)shell).ActivateAsync(CancellationToken.None);
            // Before any update has started, the window may close.
            Assert.True(shell.IsMainShellClosable());

            // One minute of scheduler time starts the update check. Releases' download never
            // completes, so the update stays in progress and closing is refused.
            fakes.Timer.AdvanceBy(TimeSpan.FromMinutes(1).Ticks);
            Assert.True(updates.IsUpdateInProgress);
            Assert.False(shell.IsMainShellClosable());
        }

        /// <summary>
        /// Builds the expired-licence dialog as the program's factory does; it stays open, without
        /// a window, until it is closed.
        /// </summary>
        private class Displayer : PitchDialogDisplayer
        {
            private readonly ViewModelFakes texts;
            private readonly IPitchUserAuthenticator authenticator;

            /// <summary>
            /// The texts object fills two base-class slots, and the shared dialog stack is the last
            /// one.
            /// </summary>
            public Displayer(ViewModelFakes texts, IPitchUserAuthenticator authenticator, DialogStackViewModel dialogs)
                : base(texts, texts, null, null, null, null, null, dialogs)
            {
                this.texts = texts;
                this.authenticator = authenticator;
            }

            /// <summary>
            /// Every licence-expired dialog that was built, in order, including dialogs that are
            /// still open.
            /// </summary>
            public List<PitchLicenseExpiredDialogViewModel> Shown { get; } = new List<PitchLicenseExpiredDialogViewModel>();

            public int Trials { get; private set; }

            /// <summary>
            /// Only counts the call and returns a finished result at once.
            /// </summary>
            public override Task<DialogResult> ShowTrialExpiredDialogAsync(UserAccount userAccount, bool fromLogin)
            {
                Trials++;
                return Task.FromResult(new DialogResult());
            }

            public override Task<DialogResult> ShowLicenseExpiredDialogAsync(UserAccount userAccount, bool fromLogin)
            {
                // The dialog is initialized with the account and fromLogin before it is recorded.
                // The returned DisplayDialogAsync task is what the shell waits on.
                var viewModel = new PitchLicenseExpiredDialogViewModel(texts, texts, null, new StructuredLogging(new Fakes()), authenticator);
                viewModel.Initialize(userAccount, fromLogin);
                Shown.Add(viewModel);
                return DisplayDialogAsync(viewModel);
            }

            /// <summary>
            /// Left empty so that no window is opened; the dialog lives only on the dialog stack.
            /// </summary>
            protected override void ShowModal(object viewModel, WindowId parentWindowId)
            {
            }
        }

        /// <summary>
        /// An update source with one newer release, whose download does not end.
        /// </summary>
        private class Releases : ISquirrelUpdateManagerFactory, IUpdateManager
        {
            public string ReleaseNotesUrl => null;
            public IUpdateManager Create(CancellationToken cancellationToken) => this;
            /// <summary>
            /// A RELEASES line holds a 40-character SHA1 hash, the package file name carrying
            /// version 9.0.0, and the size.
            /// </summary>
            public Task<Squirrel.UpdateInfo> CheckForUpdate(bool ignoreDeltaUpdates = false) =>
                Task.FromResult(Squirrel.UpdateInfo.Create(null, ReleaseEntry.ParseReleaseFile(new string('A', 40) + " LorvinoPitch-9.0.0-full.nupkg 10"), null));
            /// <summary>
            /// This TaskCompletionSource is never completed, so the download never ends.
            /// </summary>
            public Task DownloadReleases(IEnumerable<ReleaseEntry> releasesToDownload, Action<int> progress = null) => new TaskCompletionSource<bool>().Task;
            /// <summary>
            /// Applying releases and the shortcut methods throw, so a test fails if it ever gets
            /// that far.
            /// </summary>
            public Task<string> ApplyReleases(Squirrel.UpdateInfo updateInfo, Action<int> progress = null) => throw new NotSupportedException();
            public void CreateShortcutsForExecutable(string exeName, ShortcutLocation locations, bool updateOnly) =>
                throw new NotSupportedException();
            public void RemoveShortcutsForExecutable(string exeName, ShortcutLocation locations) => throw new NotSupportedException();
            public void Dispose() { }
        }

        /// <summary>
        /// Internal so that ExpiryBannerAndUpsellTests can reuse it for its logging.
        /// </summary>
        internal class Fakes : ISchedulerHelper, IConnectionHealthChecker, IApplicationInitializer, IPitchAppScheme, ILogger, IRegistryStorage,
            IUserStoragePathProvider
        {
            /// <summary>
            /// Root defaults to null when only logging is needed.
            /// </summary>
            public Fakes(string root = null) => LorvinoStorageRoot = root;

            /// <summary>
            /// Virtual time that moves only when a test calls AdvanceBy.
            /// </summary>
            public TestScheduler Timer { get; } = new TestScheduler();
            public Task LastTask { get; private set; } = Task.CompletedTask;

            /// <summary>
            /// UI work runs inline on the calling thread.
            /// </summary>
            public IScheduler UIScheduler => ImmediateScheduler.Instance;
            public IScheduler TimerScheduler => Timer;
            /// <summary>
            /// Zero durations, so that no message or loading delay holds a test up.
            /// </summary>
            public TimeSpan TemporaryMessagesVisibleTime => TimeSpan.Zero;
            public TimeSpan MinimumLoadingTime => TimeSpan.Zero;
            /// <summary>
            /// Actions run synchronously.
            /// </summary>
            public void ScheduleTaskToRun(Action action) => action();
            /// <summary>
            /// Keeps only the latest task; an earlier one is overwritten without being awaited.
            /// </summary>
            public void ScheduleTaskToRun(Func<Task> taskFactory) => LastTask = taskFactory();
            public ITimeMeasure StartTimeMeasure() => null;

            /// <summary>
            /// Always online; StatusChanged never emits.
            /// </summary>
            public bool IsOnline => true;
            public IObservable<bool> StatusChanged => Observable.Never<bool>();
            public void Initialize() { }
            public void RegisterSchemeIfNotPresent() { }
            public void Evaluate(string lorvinoSchemeUrl) { }
            public void Info(LogType logType, string message) { }
            public void Error(LogType logType, string message) { }
            public void Fatal(LogType logType, string message) { }
            /// <summary>
            /// Registry reads give false or null, and writes report success without storing
            /// anything.
            /// </summary>
            public bool TryReadPerGlobalBoolValue(RegistryBoolStorageKeys key) => false;
            public bool TryWriteGlobalBoolValue(RegistryBoolStorageKeys key, bool value) => true;
            public string TryReadPerGlobalStringValue(RegistryStringStorageKeys key) => null;
            public string LorvinoStorageRoot { get; }
            public string GetLorvinoFilesRootPath(Lid lid) => null;
            /// <summary>
            /// Content paths point at the temporary root, where the test writes localstorage.json.
            /// </summary>
            public string GetPrezisContentPath() => LorvinoStorageRoot;
            public TemporaryFile GetTemporaryFile() => null;
        }
    }
}
