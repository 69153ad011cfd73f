using System;
using System.Threading.Tasks;
using Lorvino.Pitch.Interfaces.Lorvino;
using JalleRio.Windows.Common.Factory;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;
using JalleRio.Windows.Core.Utils.Sync;
using JalleRio.Windows.Core.Utils.Sync.CreationArgs;

namespace Lorvino.Pitch.Utils.Sync
{
    /// <summary>
    /// Pitch sync command manager.
    /// </summary>
    public class PitchSyncCommandManager : SyncCommandManager
    {
        /// <summary>
        /// Sixty-second window after a presentation's last modification in which re-upload is held
        /// back unless there are local edits; see CanLorvinoBeAddedToQueue.
        /// </summary>
        private static readonly TimeSpan PresentationServiceDelayTime = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Kept here as the Pitch-specific store so coedit session state can be read; the base
        /// class receives the same instance.
        /// </summary>
        private readonly IPitchLorvinoStore lorvinoStore;

        /// <summary>
        /// Initializes a new instance of the <see cref="PitchSyncCommandManager"/> class
        /// </summary>
        /// <param name="syncCommandList">The Pitch sync commandlist.</param>
        /// <param name="lorvinoDescriptorFilter">The lorvino descriptor filter.</param>
        /// <param name="structuredLogging">Structured logging.</param>
        /// <param name="childWindowStatusMonitor">Child window status monitor.</param>
        /// <param name="lorvinoStore">The Pitch lorvino store.</param>
        /// <param name="downloadCommandFactory">The download command factory.</param>
        /// <param name="uploadCommandFactory">The upload command factory.</param>
        public PitchSyncCommandManager(
            ISyncCommandList syncCommandList,
            ILorvinoDescriptorFilter lorvinoDescriptorFilter,
            IStructuredLogging structuredLogging,
            IChildWindowStatusMonitor childWindowStatusMonitor,
            IPitchLorvinoStore lorvinoStore,
            IObjectFactory<ISyncCommand, DownloadCommandCreationArgs> downloadCommandFactory,
            IObjectFactory<ISyncCommand, UploadCommandCreationArgs> uploadCommandFactory)
            : base(
                syncCommandList,
                lorvinoDescriptorFilter,
                structuredLogging,
                childWindowStatusMonitor,
                lorvinoStore,
                downloadCommandFactory,
                uploadCommandFactory)
        {
            this.lorvinoStore = lorvinoStore;
        }

        /// <summary>
        /// Determines the sync action asynchronoysly.
        /// </summary>
        /// <param name="lorvinoDescriptor">The lorvino descriptor.</param>
        /// <returns>The task polling of the sync action result.</returns>
        public override async Task<SyncAction> DetermineSyncActionAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            // While the template chooser is shown the presentation is still being set up, so no
            // sync is started either way.
            if (lorvinoDescriptor.IsTemplateChooserVisible)
            {
                return SyncAction.None;
            }

            // Never synced and nothing held locally means there is no local copy to upload, so it
            // must be fetched.
            if (!lorvinoDescriptor.SyncedVersion.HasValue && !lorvinoDescriptor.IsCurrentlyLocal())
            {
                return SyncAction.Download;
            }

            var lorvinoCoeditSessionState = await this.lorvinoStore.GetLorvinoCoeditSessionStateAsync(lorvinoDescriptor.Lid);

            // A read-only presentation is downloaded whenever the stored content hash is missing
            // or differs from the descriptor hash; with a null session state the null-conditional
            // yields null, so it also downloads.
            if (!lorvinoDescriptor.CanEdit && !lorvinoDescriptor.IsCurrentlyLocal() &&
                (string.IsNullOrEmpty(lorvinoCoeditSessionState?.ContentHash) ||
                 (lorvinoCoeditSessionState.ContentHash != lorvinoDescriptor.Hash)))
            {
                return SyncAction.Download;
            }

            // Editable presentations upload when there is no session state, pending local changes,
            // or a missing or mismatched content hash; a local-only presentation always uploads.
            if (lorvinoDescriptor.IsCurrentlyLocal() ||
                (lorvinoDescriptor.CanEdit && (lorvinoCoeditSessionState == null ||
                                             lorvinoCoeditSessionState.ContainsLocalChanges ||
                                             string.IsNullOrEmpty(lorvinoCoeditSessionState.ContentHash) ||
                                             (lorvinoCoeditSessionState.ContentHash != lorvinoDescriptor.Hash))))
            {
                return SyncAction.Upload;
            }

            // Reached only when the hashes match and, for editable ones, there are no local
            // changes.
            return SyncAction.None;
        }

        /// <summary>
        /// Determines if a lorvino can be added to the queue.
        /// </summary>
        /// <remarks>
        /// PITCH-270 Delay upload of recently synced presentations
        /// Pitch can not add a lorvino to the queue if the lorvino was synced within the last 60 seconds and there are no local changes ie. the lorvino was synced because of the presentation service.
        /// </remarks>
        /// <param name="lorvinoDescriptor">The lorvino descriptor.</param>
        /// <returns>The task polling of the result.</returns>
        public override async Task<bool> CanLorvinoBeAddedToQueue(LorvinoDescriptor lorvinoDescriptor)
        {
            // The base checks run first; a refusal from the base is never overridden here.
            var result = await base.CanLorvinoBeAddedToQueue(lorvinoDescriptor);
            
            // Presentations whose Oid is not valid skip the delay check below.
            if (!result || !lorvinoDescriptor.Oid.IsValid())
            {
                return result;
            }

            // Example: now 12:00:30 minus 60 s is 11:59:30; modified at 11:59:00 passes here,
            // modified at 12:00:00 falls through to the coedit check.
            if (DateTime.UtcNow.Subtract(PresentationServiceDelayTime) >= lorvinoDescriptor.LastModifiedAtUtc)
            {
                return result;
            }

            var lorvinoCoeditSessionState = await this.lorvinoStore.GetLorvinoCoeditSessionStateAsync(lorvinoDescriptor.Lid);

            // Within the window, queueing is allowed only with local edits, no session state, or
            // no downloaded copy.
            return lorvinoCoeditSessionState == null ||
                   lorvinoCoeditSessionState.ContainsLocalChanges ||
                   !lorvinoDescriptor.IsDownloaded;
        }
    }
}
