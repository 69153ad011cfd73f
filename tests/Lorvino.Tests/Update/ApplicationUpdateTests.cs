/*
 * Covers application updates with a real Squirrel update manager on temp folders, and the update
 * dialogs with a displayer that only records view models. The first test writes a RELEASES file
 * that marks 1.0.0 as installed and publishes a 1.1.0 package. It then checks, downloads and
 * applies that package, and finds no update afterwards. The other two tests drive
 * PitchAutoUpdaterManager: one with a release folder that does not exist, one with a faked updater
 * whose download fails through a Subject. The test class itself serves as registry storage and
 * storage path provider, passed as this.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Utils.Threading;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Utils.Platform;
using JalleRio.Windows.Desktop.Utils.Update;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Utils;
using Lorvino.Pitch.Utils.Update;
using Lorvino.Pitch.ViewModels;
using Lorvino.Tests.Account;
using Lorvino.Tests.Core;
using Lorvino.Tests.Presenting;
using Squirrel;
using Xunit;

namespace Lorvino.Tests.Update
{
    public class ApplicationUpdateTests : IRegistryStorage, IUserStoragePathProvider
    {
        /// <summary>
        /// A new folder for each instance; it doubles as the update URL and the storage root
        /// returned below.
        /// </summary>
        private readonly string releases = Path.Combine(Path.GetTempPath(), "lorvino-releases-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public async Task NewerReleaseIsFoundDownloadedAndAppliedThenAnEqualOneIsNoUpdate()
        {
            Directory.CreateDirectory(releases);
            var factory = new SquirrelUpdateManagerFactory(this, null);
            // The factory takes its update URL from TryReadPerGlobalStringValue, which returns
            // this folder for the Squirrel key.
            Assert.Equal(releases, factory.UpdateUrl);
            var root = ((UpdateManager)factory.Create(CancellationToken.None)).RootAppDirectory;
            // The install root may already exist on the machine, so cleanup removes only what the
            // test added in that case.
            var rootExisted = Directory.Exists(root);
            try
            {
                Directory.CreateDirectory(Path.Combine(root, "packages"));
                // A line in RELEASES form (40-character hash, file name, size) that makes 1.0.0
                // the installed version.
                File.WriteAllText(Path.Combine(root, "packages", "RELEASES"), new string('A', 40) + " LorvinoPitch-1.0.0-full.nupkg 10");
                var package = Path.Combine(releases, "LorvinoPitch-1.1.0-full.nupkg");
                // A minimal package with one entry under lib/net48; its text "1.1" is read back
                // after installing.
                using (var zip = ZipFile.Open(package, ZipArchiveMode.Create))
                using (var writer = new StreamWriter(zip.CreateEntry("lib/net48/Lorvino.Pitch.exe").Open()))
                {
                    writer.Write("1.1");
                }
                // GenerateFromFile takes the package's hash and size, so the release folder lists
                // 1.1.0.
                ReleaseEntry.WriteReleaseFile(new[] { ReleaseEntry.GenerateFromFile(package) }, Path.Combine(releases, "RELEASES"));
                var updater = new PitchApplicationUpdater(factory, null, new FileManager(), this);

                var downloader = await updater.CheckUpdateAvailabilityAsync(null, CancellationToken.None);
                Assert.Equal(new Version(1, 0, 0, 0), downloader.UpdateInfo.InstalledVersion);
                Assert.Equal(new Version(1, 1, 0), downloader.UpdateInfo.UpdateVersion);

                // ToList gathers every event until the download-and-install sequence completes.
                var events = await downloader.DownloadAndInstallUpdateAsync(CancellationToken.None).ToList();
                Assert.Contains(events, e => e is DownloadingUpdate);
                Assert.IsType<InstallingUpdate>(events.Last());
                // The lib/net48 contents are unpacked into app-1.1.0 under the root.
                Assert.Equal("1.1", File.ReadAllText(Path.Combine(root, "app-1.1.0", "Lorvino.Pitch.exe")));

                // 1.1.0 is now installed and equals the only release, so the check returns null.
                Assert.Null(await updater.CheckUpdateAvailabilityAsync(null, CancellationToken.None));
            }
            finally
            {
                Directory.Delete(releases, true);
                // If the root already existed, only the packages and app-1.1.0 folders are
                // removed.
                if (rootExisted)
                {
                    Directory.Delete(Path.Combine(root, "packages"), true);
                    Directory.Delete(Path.Combine(root, "app-1.1.0"), true);
                }
                else if (Directory.Exists(root))
                {
                    Directory.Delete(root, true);
                }
            }
        }

        [Fact]
        public async Task AFailedCheckStaysShownUntilItsOkThenCheckForUpdatesIsEnabledAgain()
        {
            // The release folder does not exist, so the check fails.
            var shown = new List<PitchUpdateProgressDialogViewModel>();
            var dialogs = new Dialogs(shown);
            var fakes = new SignInTests.Fakes();
            var updates = new PitchAutoUpdaterManager(new CancellationCoordinator(),
                new PitchApplicationUpdater(new SquirrelUpdateManagerFactory(this, null), null, new FileManager(), this), dialogs,
                new Fake<IPitchPreferencesDataStorage>().Object, fakes, null, fakes, this, null, null, null);
            var settings = new Fake<ISettingsViewModel>().On("get_IsCheckForUpdatesEnabled", _ => true).Object;
            var checkForUpdates = new CheckForUpdatesMenuItem(null, settings, dialogs, fakes, updates);

            checkForUpdates.Command.Execute(null);
            // Polls for up to 2 s until the first dialog shows the failure; the extra 100 ms below
            // catches a close or second dialog that comes late.
            for (var i = 0; i < 100 && shown.FirstOrDefault()?.State != UpdateProgressDialogState.CheckingForUpdateFailed; i++)
            {
                await Task.Delay(20);
            }

            await Task.Delay(100);
            var dialog = Assert.Single(shown);
            Assert.Equal(UpdateProgressDialogState.CheckingForUpdateFailed, dialog.State);
            Assert.False(dialog.IsClosed);
            // The menu command stays disabled while the failed check's dialog is open.
            Assert.False(checkForUpdates.Command.CanExecute(null));

            // Takes the dialog's OK, which is what should close it and enable the command again.
            dialog.DefaultAction();
            for (var i = 0; i < 100 && !checkForUpdates.Command.CanExecute(null); i++)
            {
                await Task.Delay(20);
            }

            Assert.True(dialog.IsClosed && !dialogs.IsDialogOpened && checkForUpdates.Command.CanExecute(null));
        }

        [Fact]
        public async Task ADownloadThatFailsInTheBackgroundShowsAnUpdateFailureWhoseRetryChecksAgain()
        {
            var shown = new List<PitchUpdateProgressDialogViewModel>();
            // Lets the test fail the download at a point of its choosing.
            var download = new Subject<ApplicationUpdateEvent>();
            var downloader = new Fake<IUpdateDownloader<PitchUpdateInfo>>()
                .On(nameof(IUpdateDownloader<PitchUpdateInfo>.DownloadAndInstallUpdateAsync), _ => download).Object;
            var checks = 0;
            var updater = new Fake<IPitchApplicationUpdater>()
                .On(nameof(IPitchApplicationUpdater.CheckUpdateAvailabilityAsync), _ => Task.FromResult(checks++ == 0 ? downloader : null));
            var fakes = new SignInTests.Fakes();
            var updates = new PitchAutoUpdaterManager(new CancellationCoordinator(), updater.Object, new Dialogs(shown),
                new Fake<IPitchPreferencesDataStorage>().Object, fakes, null, fakes, this, null, null, null);

            var manualUpdate = updates.StartManualUpdateProcessAsync(UpdateStartedFrom.MenuBar, CancellationToken.None);
            // Waits for two dialogs and takes the second one's default action before the download
            // is failed.
            await Until(() => shown.Count == 2);
            shown[1].DefaultAction();
            // The failure is reported through the first dialog, checked below.
            download.OnError(new IOException("The connection was reset."));

            await Until(() => shown[0].State == UpdateProgressDialogState.UpdateFailed);
            await Task.Delay(100);
            Assert.Equal(UpdateProgressDialogState.UpdateFailed, shown[0].State);
            Assert.False(shown[0].IsClosed);
            shown[0].DefaultAction();

            // The retry opens a third dialog, which reports no update because the second check
            // returned null.
            await Until(() => shown.Count == 3 && shown[2].State == UpdateProgressDialogState.NoUpdateFound);
            shown[2].DefaultAction();
            // WhenAny returns manualUpdate only if it finishes within the 10 s delay.
            Assert.Same(manualUpdate, await Task.WhenAny(manualUpdate, Task.Delay(10000)));
            Assert.Equal(2, checks);
        }

        /// <summary>
        /// Polls for up to 200 × 20 ms = 4 s and returns quietly on timeout; callers assert
        /// afterwards.
        /// </summary>
        private static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
            {
                await Task.Delay(20);
            }
        }

        public bool TryReadPerGlobalBoolValue(RegistryBoolStorageKeys key) => false;
        public bool TryWriteGlobalBoolValue(RegistryBoolStorageKeys key, bool value) => false;
        /// <summary>
        /// Only the update URL key gets the release folder; any other string key gets a "-notes"
        /// path that is never created.
        /// </summary>
        public string TryReadPerGlobalStringValue(RegistryStringStorageKeys key) => key == RegistryStringStorageKeys.SquirrelPitchUpdateUrl ? releases : releases + "-notes";

        public string LorvinoStorageRoot => releases;
        /// <summary>
        /// Throws NotSupportedException, so any use of these members fails the test.
        /// </summary>
        public string GetLorvinoFilesRootPath(JalleRio.Windows.Common.Models.Lid lid) => throw new NotSupportedException();
        public string GetPrezisContentPath() => throw new NotSupportedException();
        public TemporaryFile GetTemporaryFile() => throw new NotSupportedException();

        /// <summary>
        /// The program's dialog displayer, which here shows no window; each update dialog it creates
        /// is added to the given list.
        /// </summary>
        private class Dialogs : PitchDialogDisplayer
        {
            public Dialogs(List<PitchUpdateProgressDialogViewModel> shown) : this(new ViewModelFakes(), shown)
            {
            }

            /// <summary>
            /// One ViewModelFakes instance serves as both text sources for the displayer and for
            /// each update dialog view model.
            /// </summary>
            private Dialogs(ViewModelFakes texts, List<PitchUpdateProgressDialogViewModel> shown)
                : base(texts, texts, new Fake<IPitchViewModelFactory>().On(nameof(IPitchViewModelFactory.CreateUpdateProgressDialogViewModel), _ =>
                {
                    // Each view model the factory creates is added to the list and also returned,
                    // so tests see the same instances the manager drives.
                    shown.Add(new PitchUpdateProgressDialogViewModel(texts, texts, new EnvironmentInfoProvider(), new Fake<IPitchApplication>().Object));
                    return shown.Last();
                }).Object, null, null, null, null, new DialogStackViewModel())
            {
            }

            /// <summary>
            /// Does nothing, so showing a dialog returns at once without a window.
            /// </summary>
            protected override void ShowModal(object viewModel, WindowId parentWindowId)
            {
            }
        }
    }
}
