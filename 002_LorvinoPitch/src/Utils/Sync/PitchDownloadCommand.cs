/*
 * Customizes the download step for Pitch items: it parses the downloaded XML into a PdomObject and
 * copies the parsed content hash onto the shared LorvinoDescriptor, and then marks that descriptor
 * as downloaded and saves it through the Pitch store. All dependencies go to the base
 * DownloadCommand; the class also keeps its own references to the XML service, store, sync utility
 * and PDOM provider.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Pdom;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;
using JalleRio.Windows.Core.Utils.Sync;
using Lorvino.Pitch.Interfaces.Lorvino;

namespace Lorvino.Pitch.Utils.Sync
{
    public class PitchDownloadCommand : DownloadCommand
    {
        private readonly ILorvinoXmlService lorvinoXmlService;
        private readonly IPitchLorvinoStore lorvinoStore;
        private readonly ILorvinoSyncUtility syncUtility;
        private readonly IPdomServiceProvider pdomServiceProvider;

        public PitchDownloadCommand(
            ILorvinoXmlService lorvinoXmlService,
            IPitchLorvinoStore lorvinoStore,
            IDiagnosticsLoggingHelper diagnosticsLoggingHelper,
            IPdomServiceProvider pdomServiceProvider,
            IMediaManager mediaManager,
            IStructuredLogging structuredLogging,
            IKeyGenerator keyGenerator,
            ILorvinoSyncUtility syncUtility,
            LorvinoDescriptor lorvinoDescriptor
            ) :
            base(lorvinoXmlService, lorvinoStore, diagnosticsLoggingHelper, pdomServiceProvider, mediaManager, structuredLogging, keyGenerator, syncUtility, lorvinoDescriptor)
        {
            this.lorvinoXmlService = lorvinoXmlService;
            this.lorvinoStore = lorvinoStore;
            this.syncUtility = syncUtility;
            this.pdomServiceProvider = pdomServiceProvider;
        }


        /// <summary>
        /// Parses the XML with the PDOM service provider and stops the sync when no document is
        /// produced, so callers never receive a null PdomObject.
        /// </summary>
        public override PdomObject ConvertAndParseDownloadedXml(string lorvinoXml)
        {
            this.LogCoordinator.SetCurrentStep(SyncStep.ConvertingOtBToPdom);
            this.LogCoordinator.SetCurrentStep(SyncStep.ParsingMainLorvino);

            var pdom = this.pdomServiceProvider.ParseXml(lorvinoXml);
            if (pdom == null)
            {
                // The exception comes from the base helper, so whether it reports cancellation or
                // a sync failure is decided there. Either way it is thrown here, and the
                // descriptor hashes are left unchanged.
                throw this.ThrowsCancelledOrCreateSyncFailedException();
            }

            // Both hashes are set to the same parsed content hash. Right after a download, the
            // local copy and the uploaded copy therefore count as identical.
            this.LorvinoDescriptor.Hash = pdom.PitchContentHash;
            this.LorvinoDescriptor.UploadedHash = pdom.PitchContentHash;

            return pdom;
        }

        /// <summary>
        /// Resets SyncedVersion to 0 and sets IsDownloaded, then refreshes the last-modified time
        /// from online data if any exists. Only after these changes is the descriptor saved, so the
        /// saved record holds all of them.
        /// </summary>
        public override async Task UpdateLorvinoDescriptorAsync()
        {
            this.LorvinoDescriptor.SyncedVersion = 0;
            this.LorvinoDescriptor.IsDownloaded = true;

            LorvinoDescriptorExtensions.UpdateLastModifiedAtFromOnlineIfExist(this.LorvinoDescriptor);

            // Saving goes through the store method that also applies the default co-edit session
            // state. A downloaded descriptor therefore starts without any carried-over session
            // state.
            await this.lorvinoStore.SaveLorvinoDescriptorWithDefaultCoeditSessionStateAsync(this.LorvinoDescriptor);
        }
    }
}
