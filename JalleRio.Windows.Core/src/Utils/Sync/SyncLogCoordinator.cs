/*
 * Remembers the last step a sync command reported and, once the command ends, writes a single done
 * entry for the presentation carrying its ids, the sync action, the result, that step and any
 * exception.
 */
using System;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;

namespace JalleRio.Windows.Core.Utils.Sync
{
    /// <summary>
    /// Follows one sync command's steps and writes its outcome, with the step it reached, to the
    /// structured log.
    /// </summary>
    public class SyncLogCoordinator
    {
        private readonly IStructuredLogging structuredLogging;
        private readonly LorvinoDescriptor lorvinoDescriptor;
        private readonly SyncAction syncAction;
        private readonly TriggerLogFieldValues trigger;

        public SyncLogCoordinator(IStructuredLogging structuredLogging, LorvinoDescriptor lorvinoDescriptor, SyncAction syncAction, TriggerLogFieldValues trigger)
        {
            this.structuredLogging = structuredLogging;
            this.lorvinoDescriptor = lorvinoDescriptor;
            this.syncAction = syncAction;
            this.trigger = trigger;
        }

        /// <summary>
        /// The last step reached; null before the first one.
        /// </summary>
        public SyncStep? CurrentStep { get; private set; }

        public void SetCurrentStep(SyncStep step)
        {
            // Each call overwrites the previous step, so the entry names the last step reached
            // before the command ended, whether it finished or failed there.
            CurrentStep = step;
        }

        public void LogFinished(SyncResult result, Exception exception)
        {
            // The entry counts as successful only for Success and NoSyncNeeded; every other
            // result, Cancelled and SkippedBecauseOffline included, is logged as a failure, and
            // the step text is null when SetCurrentStep was never called.
            structuredLogging.CreateLogEntry(ActionLogFieldValues.Done, ObjectLogFieldValues.Lorvino, trigger)
                .WithLorvinoIds(lorvinoDescriptor)
                .AddField("sync_action", syncAction)
                .AddField("sync_result", result)
                .WithConditionalStringField("sync_step", CurrentStep?.ToString())
                .AddExceptionInformationIfNotNull(exception)
                .LogWithStatus(result == SyncResult.Success || result == SyncResult.NoSyncNeeded);
        }
    }
}
