using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Desktop.Interfaces;

namespace JalleRio.Windows.Desktop.Utils.Update
{
    /// <summary>
    /// Keeps the program up to date: in the background it checks every <see cref="ScheduleInterval"/>
    /// (the first time shortly after start), downloads and installs what it finds, and after a
    /// failure tries again after each of <see cref="GetRetryIntervals"/>. Manual updates are the
    /// program's (<see cref="StartManualUpdateProcessAsync"/>).
    /// </summary>
    public abstract class AutoUpdateManager<T> : IAutoUpdateManager, IDisposable where T : UpdateInfo
    {
        /// <summary>
        /// Delay of the first background check after <see cref="Initialize"/>.
        /// </summary>
        public static readonly TimeSpan FirstCheckDelay = TimeSpan.FromMinutes(1);

        private const string NoUpdateFoundStateName = "NoUpdateFound";

        private readonly IApplicationUpdater<T> applicationUpdater;
        private readonly ISchedulerHelper schedulerHelper;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly ILocalCancellationCoordinator exitCancellationCoordinator;
        private readonly BehaviorSubject<bool> updateInProgress = new BehaviorSubject<bool>(false);
        private readonly Subject<ApplicationUpdateProgress> updateProgressChanged = new Subject<ApplicationUpdateProgress>();
        private readonly SerialDisposable scheduledCheck = new SerialDisposable();
        private readonly CompositeDisposable publishedUpdates = new CompositeDisposable();

        protected AutoUpdateManager(IApplicationUpdater<T> applicationUpdater,
            ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory, ISchedulerHelper schedulerHelper,
            IConnectionHealthChecker connectionHealthChecker, ISyncManager syncManager)
        {
            this.applicationUpdater = applicationUpdater;
            this.schedulerHelper = schedulerHelper;
            this.connectionHealthChecker = connectionHealthChecker;
            exitCancellationCoordinator = localCancellationCoordinatorFactory.GetLocalCancellationCoordinator(CancellationReason.Exit);
        }

        public abstract TimeSpan ScheduleInterval { get; }

        public abstract bool IsBackgroundUpdateEnabled { get; }

        /// <summary>
        /// Emits whether a background update runs; the current value first.
        /// </summary>
        public IObservable<bool> IsUpdateInProgressChanged => updateInProgress.DistinctUntilChanged();

        public bool IsUpdateInProgress => updateInProgress.Value;

        /// <summary>
        /// The progress of every update started through <see cref="PublishUpdateProgress"/>.
        /// </summary>
        public IObservable<ApplicationUpdateProgress> UpdateProgressChanged => updateProgressChanged;

        /// <summary>
        /// Starts the background updates when they are enabled.
        /// </summary>
        public virtual void Initialize()
        {
            if (IsBackgroundUpdateEnabled)
            {
                ScheduleBackgroundUpdate(FirstCheckDelay, null);
            }
        }

        /// <summary>
        /// The waits before each new try after a failed background update; when they run out the
        /// next try is the regular one.
        /// </summary>
        public abstract IEnumerable<TimeSpan> GetRetryIntervals();

        public abstract void HandleUpdateError(Exception error);

        public abstract void HandleUpdateDownloaded(T updateInfo);

        public abstract void HandleUpdateInstalled(T updateInfo);

        /// <summary>
        /// Arranges what runs once the program has exited (e.g. starting the updated version).
        /// </summary>
        public abstract void ScheduleUpdateActionAfterShutdown();

        public abstract Task StartManualUpdateProcessAsync(UpdateStartedFrom startedFrom, CancellationToken cancellationToken);

        public abstract Task StartManualUpdateProcessWithDownloadedUpdateAsync(T updateInfo, CancellationToken cancellationToken);

        /// <summary>
        /// Arranges the update action after shutdown, then closes the program's main window,
        /// which ends the program.
        /// </summary>
        public virtual void InitiateApplicationShutdown()
        {
            ScheduleUpdateActionAfterShutdown();
            CloseApplication();
        }

        protected virtual void CloseApplication()
        {
            Execute.OnUIThread(() => System.Windows.Application.Current?.MainWindow?.Close());
        }

        /// <summary>
        /// Starts the update at once and replays all its events to every subscriber, so the
        /// update runs once however many observe (or await) it. Its progress is also reported on
        /// <see cref="UpdateProgressChanged"/>.
        /// </summary>
        protected IObservable<ApplicationUpdateEvent> PublishUpdateProgress(IObservable<ApplicationUpdateEvent> updateProgress)
        {
            var replayed = updateProgress.Replay();
            publishedUpdates.Add(replayed
                .Select(ToProgress)
                .Subscribe(updateProgressChanged.OnNext, _ => { }, () => updateProgressChanged.OnNext(
                    new ApplicationUpdateProgress(ApplicationUpdateEventType.Installed, 100))));
            publishedUpdates.Add(replayed.Connect());
            return replayed;
        }

        /// <summary>
        /// The first event of a phase is reported as its start, the others as its progress.
        /// </summary>
        private static Func<ApplicationUpdateEvent, ApplicationUpdateProgress> ToProgress
        {
            get
            {
                Type previousPhase = null;
                return updateEvent =>
                {
                    var isDownload = updateEvent is DownloadingUpdate;
                    var started = updateEvent.GetType() != previousPhase;
                    previousPhase = updateEvent.GetType();
                    var eventType = isDownload
                        ? started ? ApplicationUpdateEventType.DownloadStarted : ApplicationUpdateEventType.Download
                        : started ? ApplicationUpdateEventType.InstallStarted : ApplicationUpdateEventType.Install;
                    return new ApplicationUpdateProgress(eventType, updateEvent.ProgressValue);
                };
            }
        }

        /// <summary>
        /// Shows in the program's update dialog that there is no update, and returns the user's
        /// answer once the dialog closes. The dialog, its states and answers are the program's
        /// own types, so they are reached by name: the dialog's State is set to its
        /// "NoUpdateFound" value and the answer is the Interaction of the dialog's result.
        /// </summary>
        protected async Task<dynamic> DemonstrateNoUpdateAvailableAsync(dynamic updateProgressDialog)
        {
            object currentState = updateProgressDialog.State;
            updateProgressDialog.State = (dynamic)Enum.Parse(currentState.GetType(), NoUpdateFoundStateName);
            var dialogResult = await updateProgressDialog.WaitForResultAsync();
            return dialogResult.Interaction;
        }

        /// <summary>
        /// One background update: check, download, install. Returns false when it failed and
        /// should be tried again.
        /// </summary>
        protected virtual async Task<bool> RunBackgroundUpdateAsync()
        {
            if (!connectionHealthChecker.IsOnline)
            {
                return false;
            }

            if (updateInProgress.Value)
            {
                return true;
            }

            var cancellationToken = exitCancellationCoordinator.Token;
            updateInProgress.OnNext(true);
            try
            {
                var downloader = await applicationUpdater.CheckUpdateAvailabilityAsync(null, cancellationToken);
                if (downloader == null)
                {
                    return true;
                }

                var updateInfo = downloader.UpdateInfo;
                var downloaded = false;
                await PublishUpdateProgress(downloader.DownloadAndInstallUpdateAsync(cancellationToken))
                    .Do(updateEvent =>
                    {
                        if (!downloaded && updateEvent is InstallingUpdate)
                        {
                            downloaded = true;
                            HandleUpdateDownloaded(updateInfo);
                        }
                    })
                    .DefaultIfEmpty();

                if (!downloaded)
                {
                    HandleUpdateDownloaded(updateInfo);
                }

                HandleUpdateInstalled(updateInfo);
                return true;
            }
            catch (Exception e) when (cancellationToken.IsCancellationRequested && e.IsCanceledException())
            {
                return true;
            }
            catch (Exception e)
            {
                HandleUpdateError(e);
                return false;
            }
            finally
            {
                updateInProgress.OnNext(false);
            }
        }

        private void ScheduleBackgroundUpdate(TimeSpan dueTime, IEnumerator<TimeSpan> retries)
        {
            scheduledCheck.Disposable = schedulerHelper.TimerScheduler.Schedule(dueTime,
                () => RunScheduledUpdateAsync(retries).Forget());
        }

        private async Task RunScheduledUpdateAsync(IEnumerator<TimeSpan> retries)
        {
            if (await RunBackgroundUpdateAsync())
            {
                ScheduleBackgroundUpdate(ScheduleInterval, null);
                return;
            }

            retries = retries ?? GetRetryIntervals().GetEnumerator();
            if (retries.MoveNext())
            {
                ScheduleBackgroundUpdate(retries.Current, retries);
            }
            else
            {
                ScheduleBackgroundUpdate(ScheduleInterval, null);
            }
        }

        public virtual void Dispose()
        {
            scheduledCheck.Dispose();
            publishedUpdates.Dispose();
            updateInProgress.OnCompleted();
            updateProgressChanged.OnCompleted();
        }
    }
}
