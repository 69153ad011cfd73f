/*
 * Deletes a presentation chosen from a card's context menu. For a synced presentation it first
 * checks the connection and asks the sync manager to delete the remote copy. Only after that
 * succeeds, or straight away for a local one, does it take the card out of the list view model and
 * delete the files through the store. Each path ends in one log entry that records whether the
 * delete succeeded.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Deletes a presentation: online first for a synced one (which needs a connection), then
    /// from the list, the store and the disk.
    /// </summary>
    public abstract class LorvinoRemover : ILorvinoRemover
    {
        /// <summary>
        /// Its false result stops the whole delete, not just the remote part.
        /// </summary>
        private readonly ILorvinoDescriptorSyncManager lorvinoDescriptorSyncManager;
        private readonly ILorvinoStore lorvinoStore;
        private readonly ILorvinoListViewModel lorvinoListViewModel;
        /// <summary>
        /// Checked before the remote call, so an offline delete never tries the network.
        /// </summary>
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly IStructuredLogging structuredLogging;

        protected LorvinoRemover(
            ILorvinoDescriptorSyncManager lorvinoDescriptorSyncManager,
            IHomeScreenLoggingHelper homeScreenLoggingHelper,
            ILorvinoStore lorvinoStore,
            IFolderStore folderStore,
            ILorvinoListViewModel lorvinoListViewModel,
            IPermissionHandler permissionHandler,
            IConnectionHealthChecker connectionHealthChecker,
            IDialogDisplayer dialogDisplayer,
            ISyncManager syncManager,
            ISyncedLorvinoCountDisplayer syncedLorvinoCountDisplayer,
            ILocalLorvinoCountDisplayer localLorvinoCountDisplayer,
            IPreferencesDataStorage preferencesDataStorage,
            IStructuredLogging structuredLogging)
        {
            this.lorvinoDescriptorSyncManager = lorvinoDescriptorSyncManager;
            this.lorvinoStore = lorvinoStore;
            this.lorvinoListViewModel = lorvinoListViewModel;
            this.connectionHealthChecker = connectionHealthChecker;
            this.structuredLogging = structuredLogging;
        }

        /// <summary>
        /// Nothing is deleted when a synced presentation cannot be deleted online (offline or
        /// refused), so it does not come back with the next sync.
        /// </summary>
        public virtual async Task DeleteLorvinoAsync(ILorvinoCardViewModel lorvinoCardViewModel)
        {
            var lorvinoDescriptor = lorvinoCardViewModel.LorvinoDescriptor;
            // The descriptor's own local check picks the path: anything not currently local goes
            // through the remote delete first.
            var isSynced = !lorvinoDescriptor.IsCurrentlyLocal();
            // The || short-circuits. Offline, DeleteRemoteLorvinoAsync is never called. Online, a
            // false result ends the delete too. For example, a synced card whose remote delete
            // returns false is logged as failed and stays in the list and on disk.
            if (isSynced && (!connectionHealthChecker.IsOnline
                             || !await lorvinoDescriptorSyncManager.DeleteRemoteLorvinoAsync(lorvinoDescriptor)))
            {
                LogDelete(lorvinoDescriptor, false);
                return;
            }

            // The card leaves the list before the files are deleted. If the store then returns
            // false, the card is already gone, and only the log shows the failure.
            lorvinoListViewModel.RemoveLorvinoDescriptor(lorvinoDescriptor);
            // The store drops the descriptor from memory and deletes the folder; the result is
            // false when the folder could not be removed.
            var deleted = await lorvinoStore.DeleteLorvinoAsync(lorvinoDescriptor.Lid);
            LogDelete(lorvinoDescriptor, deleted);
        }

        /// <summary>
        /// Every outcome uses one log shape; succeeded only sets the entry's status.
        /// </summary>
        private void LogDelete(LorvinoDescriptor lorvinoDescriptor, bool succeeded)
        {
            structuredLogging
                .CreateLogEntry(ActionLogFieldValues.UserActionClick, ObjectLogFieldValues.LorvinoCard, TriggerLogFieldValues.ContextMenu)
                .WithLorvinoIds(lorvinoDescriptor)
                .WithField("operation", "delete")
                .LogWithStatus(succeeded);
        }
    }
}
