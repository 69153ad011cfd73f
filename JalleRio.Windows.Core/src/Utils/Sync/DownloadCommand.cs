/*
 * Downloads a presentation's online xml, parses it, fetches the media and fonts it references,
 * then saves the xml and the descriptor locally, in that order. Failures are raised as exceptions
 * built by the base class, so ExecuteAsync turns them into Cancelled when the token was cancelled
 * and Failed otherwise. Progress reaches 20% after the xml and rises through the resource download
 * to 90%, and the base reports 100% on success. The descriptor's hash, uploaded hash, synced
 * version and downloaded flag are snapshotted at construction and put back in memory when the run
 * does not succeed.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Pdom;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;

namespace JalleRio.Windows.Core.Utils.Sync
{
    /// <summary>
    /// Downloads a presentation's online xml with the media and fonts it needs, saves it locally
    /// and then updates the descriptor.
    /// </summary>
    public abstract class DownloadCommand : SyncCommand
    {
        private const double XmlDownloadedProgressPercentage = 20;
        private const double ResourcesDownloadedProgressPercentage = 90;

        private readonly ILorvinoXmlService lorvinoXmlService;
        private readonly ILorvinoStore lorvinoStore;
        private readonly IPdomServiceProvider pdomServiceProvider;
        private readonly ILorvinoSyncUtility syncUtility;
        /// <summary>
        /// Snapshot taken when the command is built, not when it runs; OnFinished restores these
        /// four values on any result other than Success.
        /// </summary>
        private readonly string originalHash;
        private readonly string originalUploadedHash;
        private readonly uint? originalSyncedVersion;
        private readonly bool originalIsDownloaded;

        protected DownloadCommand(
            ILorvinoXmlService lorvinoXmlService,
            ILorvinoStore lorvinoStore,
            IDiagnosticsLoggingHelper diagnosticsLoggingHelper,
            IPdomServiceProvider pdomServiceProvider,
            IMediaManager mediaManager,
            IStructuredLogging structuredLogging,
            IKeyGenerator keyGenerator,
            ILorvinoSyncUtility syncUtility,
            LorvinoDescriptor lorvinoDescriptor)
            : base(structuredLogging, diagnosticsLoggingHelper, lorvinoDescriptor, SyncAction.Download, TriggerLogFieldValues.Sync)
        {
            this.lorvinoXmlService = lorvinoXmlService;
            this.lorvinoStore = lorvinoStore;
            this.pdomServiceProvider = pdomServiceProvider;
            this.syncUtility = syncUtility;
            originalHash = lorvinoDescriptor.Hash;
            originalUploadedHash = lorvinoDescriptor.UploadedHash;
            originalSyncedVersion = lorvinoDescriptor.SyncedVersion;
            originalIsDownloaded = lorvinoDescriptor.IsDownloaded;
        }

        public override async Task RunSyncProcessAsync()
        {
            // A null or invalid response ends the run before anything local is touched.
            var result = await lorvinoXmlService.DownloadLorvinoXmlAsync(LorvinoDescriptor.Oid, CancellationToken);
            if (result == null || !result.IsValidResult())
            {
                throw ThrowsCancelledOrCreateSyncFailedException();
            }

            var lorvinoXml = result.Content;
            NotifyProgressIfNotCancelledNorPaused(XmlDownloadedProgressPercentage);

            var pdomObject = ConvertAndParseDownloadedXml(lorvinoXml);
            // Maps the utility's 0-1 ratio into the 20-90 band as 20 + 70 × ratio, so 0.5 reports
            // 55 and the required media alone (0.8 of the ratio) reach 76.
            await syncUtility.DownloadLorvinoResourcesAsync(this, pdomObject, ratio =>
                NotifyProgressIfNotCancelledNorPaused(XmlDownloadedProgressPercentage +
                                                      ((ResourcesDownloadedProgressPercentage - XmlDownloadedProgressPercentage) * ratio)));

            // Checked again after the resources so a cancelled run does not write the xml;
            // reaching here also means every required media download succeeded.
            CancellationToken.ThrowIfCancellationRequested();
            if (!await lorvinoStore.SaveLorvinoXmlAsync(LorvinoDescriptor.Lid, lorvinoXml))
            {
                throw ThrowsCancelledOrCreateSyncFailedException();
            }

            await UpdateLorvinoDescriptorAsync();
        }

        /// <summary>
        /// Parses the downloaded xml; a parse failure ends the sync.
        /// </summary>
        public virtual PdomObject ConvertAndParseDownloadedXml(string lorvinoXml)
        {
            // A null parse result throws instead of returning, so the resource step never receives
            // a null object.
            return pdomServiceProvider.ParseXml(lorvinoXml) ?? throw ThrowsCancelledOrCreateSyncFailedException();
        }

        /// <summary>
        /// Marks the descriptor downloaded and saves it.
        /// </summary>
        public virtual async Task UpdateLorvinoDescriptorAsync()
        {
            // Set before saving; if the save fails, the thrown exception leads to OnFinished,
            // which restores the flag in memory.
            LorvinoDescriptor.IsDownloaded = true;
            if (!await lorvinoStore.SaveLorvinoDescriptorAsync(LorvinoDescriptor))
            {
                throw ThrowsCancelledOrCreateSyncFailedException();
            }
        }

        /// <summary>
        /// A download that did not finish leaves the descriptor as it was before.
        /// </summary>
        protected override void OnFinished(SyncResult result)
        {
            if (result == SyncResult.Success)
            {
                return;
            }

            // Restores the in-memory descriptor only; nothing is written back to the store here.
            LorvinoDescriptor.Hash = originalHash;
            LorvinoDescriptor.UploadedHash = originalUploadedHash;
            LorvinoDescriptor.SyncedVersion = originalSyncedVersion;
            LorvinoDescriptor.IsDownloaded = originalIsDownloaded;
        }
    }
}
