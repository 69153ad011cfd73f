/*
 * Builds the upload or download command for a presentation after checking that it may be queued.
 * The descriptor must be non-null, have a valid Lid, not already be waiting or running in the
 * command list, and not be open in an editor window. The direction comes from the subclass's
 * DetermineSyncActionAsync, and any result other than Upload or Download yields no command. Editor
 * windows are tracked in a set filled from the child window monitor's opened and closed events,
 * and the queue check reads that set.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Utils.Sync.CreationArgs;

namespace JalleRio.Windows.Core.Utils.Sync
{
    /// <summary>
    /// Decides whether a presentation is synced and builds the upload or download command for it.
    /// The product decides the direction (<see cref="DetermineSyncActionAsync"/>).
    /// </summary>
    public abstract class SyncCommandManager : ISyncCommandManager
    {
        private readonly ISyncCommandList syncCommandList;
        /// <summary>
        /// Written only by the monitor subscriptions and read by IsOpenedInEditor; every access
        /// locks the set itself.
        /// </summary>
        private readonly HashSet<WindowId> openedEditorWindows = new HashSet<WindowId>();
        private readonly IObjectFactory<ISyncCommand, DownloadCommandCreationArgs> downloadCommandFactory;
        private readonly IObjectFactory<ISyncCommand, UploadCommandCreationArgs> uploadCommandFactory;

        protected SyncCommandManager(
            ISyncCommandList syncCommandList,
            ILorvinoDescriptorFilter lorvinoDescriptorFilter,
            IStructuredLogging structuredLogging,
            IChildWindowStatusMonitor childWindowStatusMonitor,
            ILorvinoStore lorvinoStore,
            IObjectFactory<ISyncCommand, DownloadCommandCreationArgs> downloadCommandFactory,
            IObjectFactory<ISyncCommand, UploadCommandCreationArgs> uploadCommandFactory)
        {
            this.syncCommandList = syncCommandList;
            // Subscribed once for the manager's lifetime; a Lid's editor counts as open from the
            // opened event until the matching closed event.
            childWindowStatusMonitor.ChildWindowOpened.Subscribe(windowId => UpdateOpenedWindows(windowId, true));
            childWindowStatusMonitor.ChildWindowClosed.Subscribe(windowId => UpdateOpenedWindows(windowId, false));
            this.downloadCommandFactory = downloadCommandFactory;
            this.uploadCommandFactory = uploadCommandFactory;
        }

        public abstract Task<SyncAction> DetermineSyncActionAsync(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// A presentation is queued only once, and not while it is open in an editor window (the
        /// editor syncs it itself, with priority commands).
        /// </summary>
        public virtual Task<bool> CanLorvinoBeAddedToQueue(LorvinoDescriptor lorvinoDescriptor)
        {
            // Stops at the first false condition, so a null descriptor never reaches the Lid
            // checks; the list check covers both the waiting commands and the running one.
            var canBeAdded = lorvinoDescriptor != null &&
                             lorvinoDescriptor.Lid.IsValid() &&
                             !syncCommandList.Contains(lorvinoDescriptor.Lid) &&
                             !IsOpenedInEditor(lorvinoDescriptor.Lid);
            return Task.FromResult(canBeAdded);
        }

        /// <summary>
        /// The command that syncs the presentation, or null when it cannot be queued or needs no
        /// upload nor download.
        /// </summary>
        public virtual async Task<ISyncCommand> CreateSyncCommandAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            // Checked before asking for the direction, so DetermineSyncActionAsync is only called
            // for presentations that can be queued.
            if (!await CanLorvinoBeAddedToQueue(lorvinoDescriptor))
            {
                return null;
            }

            switch (await DetermineSyncActionAsync(lorvinoDescriptor))
            {
                case SyncAction.Upload:
                    // The descriptor's own ForceSynchronization flag is carried into the upload
                    // arguments.
                    return uploadCommandFactory.Create(new UploadCommandCreationArgs(lorvinoDescriptor, lorvinoDescriptor.ForceSynchronization));
                case SyncAction.Download:
                    return downloadCommandFactory.Create(new DownloadCommandCreationArgs(lorvinoDescriptor));
                default:
                    // Any other action gives null, the same answer as for a presentation that
                    // cannot be queued.
                    return null;
            }
        }
    
        private bool IsOpenedInEditor(Lid lid)
        {
            lock (openedEditorWindows)
            {
                // Only a window whose id equals the one CreateLorvinoWindowId builds from this Lid
                // counts; other child windows in the set never block a sync.
                return openedEditorWindows.Contains(WindowId.CreateLorvinoWindowId(lid));
            }
        }

        private void UpdateOpenedWindows(WindowId windowId, bool isOpened)
        {
            lock (openedEditorWindows)
            {
                // The set ignores duplicates, so two opened events for the same id are undone by a
                // single closed event.
                if (isOpened)
                {
                    openedEditorWindows.Add(windowId);
                }
                else
                {
                    openedEditorWindows.Remove(windowId);
                }
            }
        }
    }
}
