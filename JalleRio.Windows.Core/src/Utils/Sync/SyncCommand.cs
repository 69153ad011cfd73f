using System;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;
using JalleRio.Windows.Core.Models.Sync.Exceptions;

namespace JalleRio.Windows.Core.Utils.Sync
{
    /// <summary>
    /// What upload and download commands share: running the process once, turning its outcome into
    /// a <see cref="SyncResult"/>, progress in percent and the log of the outcome.
    /// </summary>
    public abstract class SyncCommand : ISyncCommand
    {
        private readonly IDiagnosticsLoggingHelper diagnosticsLoggingHelper;
        private readonly BehaviorSubject<double> progress = new BehaviorSubject<double>(0);

        protected SyncCommand(
            IStructuredLogging structuredLogging,
            IDiagnosticsLoggingHelper diagnosticsLoggingHelper,
            LorvinoDescriptor lorvinoDescriptor,
            SyncAction syncAction,
            TriggerLogFieldValues trigger)
        {
            this.diagnosticsLoggingHelper = diagnosticsLoggingHelper;
            LorvinoDescriptor = lorvinoDescriptor;
            SyncAction = syncAction;
            LogCoordinator = new SyncLogCoordinator(structuredLogging, lorvinoDescriptor, syncAction, trigger);
        }

        public LorvinoDescriptor LorvinoDescriptor { get; }

        public SyncAction SyncAction { get; }

        public SyncLogCoordinator LogCoordinator { get; }

        public CancellationToken CancellationToken { get; private set; }

        /// <summary>
        /// While set, progress is not reported (the runner has put the command aside).
        /// </summary>
        public bool IsPaused { get; set; }

        public abstract Task RunSyncProcessAsync();

        public async Task<SyncResult> ExecuteAsync(CancellationToken cancellationToken)
        {
            CancellationToken = cancellationToken;
            SyncResult result;
            Exception failure = null;
            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                await RunSyncProcessAsync();
                result = SyncResult.Success;
            }
            catch (SyncProcessException e)
            {
                result = e.SyncResult;
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                result = SyncResult.Cancelled;
            }
            catch (Exception e)
            {
                failure = e;
                result = SyncResult.Failed;
                diagnosticsLoggingHelper.LogException(e);
            }

            OnFinished(result);
            LogCoordinator.LogFinished(result, failure);
            if (result == SyncResult.Success)
            {
                progress.OnNext(100);
            }

            progress.OnCompleted();
            return result;
        }

        public void NotifyProgressIfNotCancelledNorPaused(double percentage)
        {
            if (!CancellationToken.IsCancellationRequested && !IsPaused)
            {
                progress.OnNext(percentage);
            }
        }

        /// <summary>
        /// The exception to throw when a step could not be done: a cancellation when the command
        /// was cancelled (the step most likely failed because of that), otherwise a failed sync.
        /// </summary>
        public Exception ThrowsCancelledOrCreateSyncFailedException()
        {
            return CancellationToken.IsCancellationRequested
                ? (Exception)new OperationCanceledException(CancellationToken)
                : new SyncProcessException(SyncResult.Failed);
        }

        /// <summary>
        /// Runs after the process, before the outcome is logged (e.g. to undo in-memory changes
        /// of a failed sync).
        /// </summary>
        protected abstract void OnFinished(SyncResult result);
    }
}
