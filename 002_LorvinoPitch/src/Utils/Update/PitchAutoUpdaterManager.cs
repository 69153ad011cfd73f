/*
 * Runs the app's automatic and manual update flow on top of the shared update manager base,
 * driving the update dialogs and the restart. The constructor keeps the updater's delta-update
 * flag in step with the stored preference, and update errors and installs switch both of them
 * together. A manual update opens a checking dialog and asks the updater for a downloader. It then
 * shows a progress dialog fed by update events and acts on the user's answer: relaunch, cancel,
 * run in background, or retry, which starts the manual flow again. After an install, a ready
 * notification waits until no dialog or child window is open, and shutdown arranges a restart into
 * the new release's executable when its title differs.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Update;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Utils.Update;

namespace Lorvino.Pitch.Utils.Update
{
    public class PitchAutoUpdaterManager : AutoUpdateManager<PitchUpdateInfo>, IPitchAutoUpdateManager
    {
        private readonly IPitchApplicationUpdater applicationUpdater;
        private readonly IPitchDialogDisplayer pitchDialogDisplayer;
        private readonly IPitchPreferencesDataStorage preferencesDataStorage;
        /// <summary>
        /// Holds the subscriptions made in the constructor; Dispose disposes and clears them.
        /// </summary>
        private readonly List<IDisposable> subscriptions = new List<IDisposable>();
        private readonly ISchedulerHelper schedulerHelper;
        private readonly IFileManager fileManager;
        private readonly IRegistryStorage registryStorage;
        private readonly IChildWindowStatusMonitor childWindowStatusMonitor;
        private readonly IPitchApplicationRestarter applicationRestarter;
        /// <summary>
        /// Minimum wait after an update is installed before the ready notification may appear; see
        /// HandleUpdateInstalled.
        /// </summary>
        private static readonly TimeSpan UpdateInstalledNotificationDelay = TimeSpan.FromMinutes(15);
        /// <summary>
        /// Background update checks are scheduled once a day.
        /// </summary>
        public override TimeSpan ScheduleInterval { get; } = TimeSpan.FromDays(1);
        public virtual PitchUpdateInfo InstalledUpdateInfo { get; private set; }

        /// <summary>
        /// Set to true in the constructor and not changed afterwards; IsBackgroundUpdateEnabled
        /// follows it.
        /// </summary>
        public virtual bool IsUpdateEnabled { get; }

        public IObservable<PitchUpdateInfo> UpdateAvailableStream => applicationUpdater.UpdateAvailableStream;
        public override bool IsBackgroundUpdateEnabled => IsUpdateEnabled;

        public PitchAutoUpdaterManager(ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory, IPitchApplicationUpdater applicationUpdater,
            IPitchDialogDisplayer pitchDialogDisplayer, IPitchPreferencesDataStorage preferencesDataStorage, ISchedulerHelper schedulerHelper,
            IFileManager fileManager, IConnectionHealthChecker connectionHealthChecker, IRegistryStorage registryStorage, ISyncManager syncManager,
            IChildWindowStatusMonitor childWindowStatusMonitor, IPitchApplicationRestarter applicationRestarter) :
                base(applicationUpdater, localCancellationCoordinatorFactory, schedulerHelper, connectionHealthChecker, syncManager)
        {
            this.applicationUpdater = applicationUpdater;
            this.pitchDialogDisplayer = pitchDialogDisplayer;
            this.preferencesDataStorage = preferencesDataStorage;
            this.schedulerHelper = schedulerHelper;
            this.fileManager = fileManager;
            this.registryStorage = registryStorage;
            this.childWindowStatusMonitor = childWindowStatusMonitor;
            this.applicationRestarter = applicationRestarter;

            // StartWith pushes the currently stored value first, so the updater gets the
            // preference at once and then each later value from the initialized stream.
            subscriptions.Add(
                preferencesDataStorage.IgnoreDeltaUpdatesInitialized
                    .StartWith(preferencesDataStorage.IgnoreDeltaUpdates)
                    .Subscribe(x => applicationUpdater.IgnoreDeltaUpdates = x)
                );
            IsUpdateEnabled = true;
        }

        public virtual async Task ShowWhatsNewDialogAsync()
        {
            using (var updateProgressDialog = pitchDialogDisplayer.ShowUpdateDialog(UpdateProgressDialogState.ShowReleaseNotesOnStartup))
            {
                // Release notes are read by the updater or taken from its cache before the dialog
                // waits for the user to close it.
                updateProgressDialog.ReleaseNotes = applicationUpdater.ReadOrGetCachedReleaseNotesHtml();
                await updateProgressDialog.WaitForResultAsync();
            }
        }

        public virtual void ShowWhatsNewDialogIfAppUpdatedSilently()
        {
            // The flag is cleared before the dialog is scheduled, so a later start without a new
            // silent restart does not show it again.
            if (registryStorage.TryReadPerGlobalBoolValue(RegistryBoolStorageKeys.ShowWhatsNewDialogAfterSilentRestart))
            {
                registryStorage.TryWriteGlobalBoolValue(RegistryBoolStorageKeys.ShowWhatsNewDialogAfterSilentRestart, false);
                // Scheduled rather than awaited, so Initialize returns without waiting for the
                // user to close the dialog.
                schedulerHelper.ScheduleTaskToRun(ShowWhatsNewDialogAsync);
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            ShowWhatsNewDialogIfAppUpdatedSilently();
        }

        /// <summary>
        /// Yields one hour for every retry the base asks for, without end, so the sequence has to
        /// be read lazily and never fully enumerated.
        /// </summary>
        public override IEnumerable<TimeSpan> GetRetryIntervals()
        {
            while (true)
            {
                yield return TimeSpan.FromHours(1);
            }
        }

        public override void HandleUpdateError(Exception error)
        {
            // After a failed update, the updater and the stored preference both switch to ignoring
            // delta updates, so later attempts skip delta packages until an install succeeds.
            applicationUpdater.IgnoreDeltaUpdates = true;
            preferencesDataStorage.IgnoreDeltaUpdates = true;
        }

        public override void HandleUpdateDownloaded(PitchUpdateInfo updateInfo)
        {
        }

        public override void HandleUpdateInstalled(PitchUpdateInfo updateInfo)
        {
            // A successful install turns delta updates back on and records the info later read by
            // ScheduleUpdateActionAfterShutdown.
            applicationUpdater.IgnoreDeltaUpdates = false;
            preferencesDataStorage.IgnoreDeltaUpdates = false;
            InstalledUpdateInfo = updateInfo;

            // CombineLatest emits only once every source has a value; StartWithDefault gives both
            // close streams a starting value, so the first check happens when the 15-minute timer
            // fires. If a dialog or child window is open then, the check repeats on each later
            // close, reusing the timer's stored value. The first time neither is open, the
            // notification is shown, and Take(1) ends the subscription.
            pitchDialogDisplayer.DialogClosed.StartWithDefault()
                .CombineLatest(childWindowStatusMonitor.ChildWindowClosed.StartWithDefault(),
                    Observable.Timer(UpdateInstalledNotificationDelay, schedulerHelper.TimerScheduler),
                    (dialog, editor, _) => !pitchDialogDisplayer.IsDialogOpened && !childWindowStatusMonitor.IsAnyChildWindowOpened)
                .Where(noDialogNorEditorOpened => noDialogNorEditorOpened)   // show notification if there is no dialog and editor is not opened
                .Take(1)            // unsubscribe after update is visible,
                .Subscribe(_ => ShowUpdateInstalledNotificationAsync().Forget()); // otherwise on new available update notifications would be shown again
        }
                
        /// <summary>
        /// A relaunch answer starts shutdown; any other answer only closes the dialog.
        /// </summary>
        public virtual async Task ShowUpdateInstalledNotificationAsync()
        {
            using (var updateProgressDialog = pitchDialogDisplayer.ShowUpdateDialog(UpdateProgressDialogState.UpdateIsReady))
            {
                var dialogResult = await updateProgressDialog.WaitForResultAsync();
                if (dialogResult.Interaction == PitchUpdateUserInteractions.RelaunchIt)
                {
                    InitiateApplicationShutdown();
                }
            }
        }

        public override void ScheduleUpdateActionAfterShutdown()
        {
            // InstalledUpdateInfo stays null until an install completes; GetFutureReleaseTitle
            // then returns null and the plain restart below is used.
            var futureReleaseTitle = InstalledUpdateInfo.GetFutureReleaseTitle();
            var currentProcessName = Application.Current.GetTitle();

            // A missing title, or one equal to the running app's title, restarts the current
            // executable.
            if (string.IsNullOrEmpty(futureReleaseTitle) || futureReleaseTitle == currentProcessName)
            {
                applicationRestarter.InitiateRestartAfterShutdown();
            }
            else
            {
                // Spaces in the title become dots, e.g. a title of "Demo App 2" gives
                // "Demo.App.2.exe".
                var futureVersionExeName = futureReleaseTitle.Replace(' ', '.') + ".exe";
                applicationRestarter.InitiateRestartAfterShutdown(futureVersionExeName);
            }
        }

        public override async Task StartManualUpdateProcessAsync(UpdateStartedFrom startedFrom, CancellationToken cancellationToken)
        {
            var updateUserInteraction = PitchUpdateUserInteractions.None;

            // The linked source lets a Cancel answer in the progress dialog stop this update
            // without cancelling the caller's token, while the caller's token still cancels the
            // update.
            using (var combinedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                using (var updateProgressDialog = pitchDialogDisplayer.ShowUpdateDialog(UpdateProgressDialogState.CheckingForUpdate))
                {
                    try
                    {
                        // A failure in the check or the download is rethrown here after the
                        // dialog's state has been set.
                        updateUserInteraction = await DoManualUpdateProcessWithDialogAsync(startedFrom, updateProgressDialog, combinedCancellationTokenSource);
                    }
                    catch
                    {
                        // Failures are shown in the dialog rather than rethrown, and the answer is
                        // kept, so a retry request can still be honoured after the dialog closes.
                        // An update failure already shown stays.
                        if (updateProgressDialog.State != UpdateProgressDialogState.UpdateFailed)
                        {
                            updateProgressDialog.State = UpdateProgressDialogState.CheckingForUpdateFailed;
                        }
                        updateUserInteraction = (await updateProgressDialog.WaitForResultAsync()).Interaction;
                    }
                }
            }
            // Runs after the dialog and the linked source are disposed and passes the caller's
            // token, so an earlier Cancel does not cancel the retry.
            await RetryUpdateIfUserReqested(cancellationToken, updateUserInteraction);
        }

        public virtual async Task<PitchUpdateUserInteractions> DoManualUpdateProcessWithDialogAsync(
            UpdateStartedFrom startedFrom, IPitchUpdateProgressDialogViewModel updateProgressDialog, CancellationTokenSource combinedCancellationTokenSource)
        {
            // Stays null until the check returns a downloader; the catch uses this to tell a check
            // failure from an update failure.
            IUpdateDownloader<PitchUpdateInfo> downloader = null;
            try
            {
                downloader = await applicationUpdater
                    .CheckUpdateAvailabilityAsync(startedFrom, combinedCancellationTokenSource.Token);

                // A found update continues in a second dialog that starts in the downloading
                // state; with no downloader, the check dialog shows that no update is available.
                return downloader != null
                    ? await PerformUpdateActionWithDialogAsync(() => downloader.DownloadAndInstallUpdateAsync(combinedCancellationTokenSource.Token),
                        UpdateProgressDialogState.DownloadingUpdate, combinedCancellationTokenSource)
                    : await DemonstrateNoUpdateAvailableAsync(updateProgressDialog);
            }
            catch
            {
                // Failing before an update was found is reported as a check failure; failing in
                // its download or install is reported as an update failure.
                updateProgressDialog.State = downloader == null
                    ? UpdateProgressDialogState.CheckingForUpdateFailed
                    : UpdateProgressDialogState.UpdateFailed;
                // Rethrown so StartManualUpdateProcessAsync sets the failure state if needed and
                // waits for the user's answer.
                throw;
            }
        }

        public virtual async Task<PitchUpdateUserInteractions> PerformUpdateActionWithDialogAsync(Func<IObservable<ApplicationUpdateEvent>> updateAction,
            UpdateProgressDialogState startingState, CancellationTokenSource combinedCancellationTokenSource)
        {
            using (var updateProgressDialog = pitchDialogDisplayer.ShowUpdateDialog(startingState))
            {
                // The dialog observes only the download and install progress events from the
                // sequence returned by PublishUpdateProgress.
                var updateProgress = PublishUpdateProgress(updateAction());
                updateProgress.OfType<DownloadingUpdate>().Subscribe(updateProgressDialog);
                updateProgress.OfType<InstallingUpdate>().Subscribe(updateProgressDialog);

                // Relaunch starts shutdown, Cancel cancels the linked source the update action was
                // given, and RunInBackground waits for the update to finish; the answer is
                // returned so callers can act on RetryUpdate.
                var dialogResult = await updateProgressDialog.WaitForResultAsync();
                if (dialogResult.Interaction == PitchUpdateUserInteractions.RelaunchIt)
                {
                    InitiateApplicationShutdown();
                }
                else if (dialogResult.Interaction == PitchUpdateUserInteractions.Cancel)
                {
                    combinedCancellationTokenSource.Cancel();
                }
                else if (dialogResult.Interaction == PitchUpdateUserInteractions.RunInBackground)
                {
                    // Awaiting the observable finishes when the update sequence completes, and
                    // rethrows its error if it fails.
                    await updateProgress;
                }
                return dialogResult.Interaction;
            }
        }

        public override async Task StartManualUpdateProcessWithDownloadedUpdateAsync(PitchUpdateInfo updateInfo, CancellationToken cancellationToken)
        {
            using (var combinedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                // An update that is already downloaded skips the check and goes straight to
                // installing, with the dialog starting in the Updating state.
                var dialogResult = await PerformUpdateActionWithDialogAsync(() => applicationUpdater.InstallUpdateAsync(updateInfo, combinedCancellationTokenSource.Token),
                    UpdateProgressDialogState.Updating, combinedCancellationTokenSource);

                await RetryUpdateIfUserReqested(cancellationToken, dialogResult);
            }
        }

        public virtual async Task RetryUpdateIfUserReqested(CancellationToken cancellationToken, PitchUpdateUserInteractions updateUserInteraction)
        {
            // Only RetryUpdate restarts the flow, this time from the update dialog with a fresh
            // dialog and linked source; each further retry answer nests one more call.
            if (updateUserInteraction == PitchUpdateUserInteractions.RetryUpdate)
            {
                await StartManualUpdateProcessAsync(UpdateStartedFrom.UpdateDialog, cancellationToken);
            }
        }

        public override void Dispose()
        {
            // Base resources are released first, then the preference subscription.
            base.Dispose();
            subscriptions.DisposeAll();
            subscriptions.Clear();
        }
    }
}
