/*
 * Shares one command list between collection passes that fill it and a single background runner
 * that drains it. QueueAllAsync loads the stored descriptors, asks the command manager for a
 * command per descriptor and starts the runner for each command the list accepts, while
 * AddPriorityCommand puts a command at the head. The runner executes the commands one by one,
 * passing the logout token of the current round, and reports each result to the presentation's
 * state. The collecting and running flags share one gate, and UpdateStatus turns their changes
 * into the busy/idle stream.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Core.Interfaces;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Sync;

namespace JalleRio.Windows.Core.Utils.Sync
{
    /// <summary>
    /// Runs the sync commands one at a time, priority commands first. A synchronization of all
    /// presentations queues the command the sync command manager builds for each stored one; it
    /// runs when asked, on sign-in and when the connection comes back, loading the store first when
    /// it has not been loaded; one asked for while the presentations are being collected runs once
    /// that collection ends. Sign-out drops the waiting commands and cancels the running one. Each
    /// finished command is reported to its presentation's
    /// <see cref="Models.Lorvino.LorvinoState.SyncEvents"/>.
    /// </summary>
    public class SyncManager : ISyncManager, IDisposable
    {
        private readonly object gate = new object();
        private readonly object statusGate = new object();
        private readonly ISyncCommandManager syncCommandManager;
        private readonly SyncCommandList syncCommandList;
        private readonly ILorvinoStore lorvinoStore;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly IDiagnosticsLoggingHelper diagnosticsLoggingHelper;
        private readonly ILocalCancellationCoordinator logoutCancellation;
        private readonly Subject<bool> syncStatusChanged = new Subject<bool>();
        private readonly List<IDisposable> subscriptions;
        /// <summary>
        /// isCollecting and isCollectionRequested belong to collection passes, isRunning belongs to
        /// the runner, and isInProgress is the last value emitted on SyncStatusChanged.
        /// </summary>
        private bool isCollecting;
        private bool isCollectionRequested;
        private bool isRunning;
        private bool isInProgress;
        private volatile bool isLoggedOut;

        public SyncManager(ISyncCommandManager syncCommandManager, SyncCommandList syncCommandList, ILorvinoStore lorvinoStore,
            IConnectionHealthChecker connectionHealthChecker, IUserAuthenticator userAuthenticator,
            ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory, IDiagnosticsLoggingHelper diagnosticsLoggingHelper)
        {
            this.syncCommandManager = syncCommandManager;
            this.syncCommandList = syncCommandList;
            this.lorvinoStore = lorvinoStore;
            this.connectionHealthChecker = connectionHealthChecker;
            this.diagnosticsLoggingHelper = diagnosticsLoggingHelper;
            logoutCancellation = localCancellationCoordinatorFactory.GetLocalCancellationCoordinator(CancellationReason.Logout);
            // The authentication stream replays its latest result on subscription, so
            // HandleAuthentication runs at once for an existing session; every result other than
            // sign-out, Login and each successful refresh included, queues a full synchronization.
            subscriptions = new List<IDisposable>
            {
                connectionHealthChecker.StatusChanged.Where(isOnline => isOnline).Subscribe(_ => PerformSynchronization()),
                userAuthenticator.AuthenticationResultCachedStream.Subscribe(HandleAuthentication)
            };
        }

        public IObservable<bool> SyncStatusChanged => syncStatusChanged.AsObservable();

        public void AddPriorityCommand(ISyncCommand command)
        {
            if (command == null)
            {
                return;
            }

            syncCommandList.AddFirst(command);
            StartRunner();
        }

        public void PerformSynchronization()
        {
            Task.Run(QueueAllAsync).Forget();
        }

        public void Dispose()
        {
            subscriptions.DisposeAll();
            syncStatusChanged.OnCompleted();
        }

        private async Task QueueAllAsync()
        {
            lock (gate)
            {
                // A request during a pass is remembered as a single bool, so three requests during
                // one pass lead to only one further pass.
                if (isCollecting)
                {
                    isCollectionRequested = true;
                }

                // Offline or signed out, nothing is collected and nothing is remembered; the next
                // online event or sign-in asks again.
                if (isCollecting || isLoggedOut || !connectionHealthChecker.IsOnline)
                {
                    return;
                }

                isCollecting = true;
            }

            UpdateStatus();
            try
            {
                var lorvinoDescriptors = await lorvinoStore.LoadLorvinoDescriptorsAsync();
                foreach (var lorvinoDescriptor in lorvinoDescriptors)
                {
                    var command = await syncCommandManager.CreateSyncCommandAsync(lorvinoDescriptor);
                    // Starting the runner per accepted command lets the first commands run while
                    // later ones are still being built.
                    if (command != null && syncCommandList.Add(command))
                    {
                        StartRunner();
                    }
                }
            }
            catch (Exception e)
            {
                // An exception ends this pass only; commands already added stay in the list and
                // still run.
                diagnosticsLoggingHelper.LogException(e);
            }
            finally
            {
                bool collectAgain;
                lock (gate)
                {
                    isCollecting = false;
                    // Reading and clearing the request under the same lock as clearing
                    // isCollecting means a request that arrives just before this point is rerun
                    // here, and one that arrives just after starts its own pass.
                    collectAgain = isCollectionRequested;
                    isCollectionRequested = false;
                }

                UpdateStatus();
                if (collectAgain)
                {
                    PerformSynchronization();
                }
            }
        }

        private void StartRunner()
        {
            lock (gate)
            {
                if (isRunning)
                {
                    return;
                }

                isRunning = true;
            }

            UpdateStatus();
            Task.Run(RunQueueAsync).Forget();
        }

        private async Task RunQueueAsync()
        {
            while (true)
            {
                ISyncCommand command;
                // Taking the next command and clearing isRunning in one locked step means a
                // command added after TakeNext returned null finds isRunning false and starts a
                // new runner, while one added earlier is taken here.
                lock (gate)
                {
                    command = syncCommandList.TakeNext();
                    if (command == null)
                    {
                        isRunning = false;
                        break;
                    }
                }

                command.LorvinoDescriptor.LorvinoState.NotifySyncStarted();
                // ExecuteAsync turns every outcome into a result, so one failing command never
                // stops the loop.
                var result = await ExecuteAsync(command);
                syncCommandList.Finish(command);
                Notify(command, result);
            }

            UpdateStatus();
        }

        private async Task<SyncResult> ExecuteAsync(ISyncCommand command)
        {
            // Commands taken after sign-out or while offline are reported with a result without
            // running.
            if (isLoggedOut)
            {
                return SyncResult.NotAuthenticated;
            }

            if (!connectionHealthChecker.IsOnline)
            {
                return SyncResult.SkippedBecauseOffline;
            }

            try
            {
                if (command is SyncCommand syncCommand)
                {
                    // The token is read at this moment from the current logout round, so the next
                    // LogoutAsync cancels it.
                    return await syncCommand.ExecuteAsync(logoutCancellation.Token);
                }

                // Other commands run without a token, and returning normally counts as Success.
                await command.RunSyncProcessAsync();
                return SyncResult.Success;
            }
            catch (Exception e)
            {
                diagnosticsLoggingHelper.LogException(e);
                return SyncResult.Failed;
            }
        }

        private void HandleAuthentication(AuthenticationResult authenticationResult)
        {
            isLoggedOut = authenticationResult.AuthenticationEvent == AuthenticationEvent.UserLoggedOut;
            if (!isLoggedOut)
            {
                PerformSynchronization();
                return;
            }

            // Each command that Clear returns is reported Cancelled; the running command instead
            // sees its logout token cancelled, which LogoutAsync does before publishing the
            // sign-out.
            foreach (var command in syncCommandList.Clear())
            {
                Notify(command, SyncResult.Cancelled);
            }
        }

        private static void Notify(ISyncCommand command, SyncResult result)
        {
            var lorvinoDescriptor = command.LorvinoDescriptor;
            var action = (command as SyncCommand)?.SyncAction ?? SyncAction.None;
            lorvinoDescriptor.LorvinoState.NotifySyncEvent(new SyncEvent(action, result));
        }

        /// <summary>
        /// Emits true when collecting or running starts from idle, false when both have ended.
        /// </summary>
        private void UpdateStatus()
        {
            // The status lock keeps the emissions in the order of the changes.
            lock (statusGate)
            {
                bool inProgress;
                lock (gate)
                {
                    // Example: collection starts, giving true against false, so true is emitted;
                    // the runner starts, still true, nothing is emitted; collection ends, still
                    // true; the runner stops, giving false, so false is emitted.
                    inProgress = isCollecting || isRunning;
                    if (inProgress == isInProgress)
                    {
                        return;
                    }

                    isInProgress = inProgress;
                }

                syncStatusChanged.OnNext(inProgress);
            }
        }
    }
}
