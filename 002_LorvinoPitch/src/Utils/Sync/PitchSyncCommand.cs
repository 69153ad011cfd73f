using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Enums;
using Lorvino.Pitch.Models.Sync;
using Lorvino.Pitch.Interfaces.Lorvino;
using JalleRio.Windows.Common;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Pdom;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Interfaces.Pitch;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Services.Models.Coedit;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;
using JalleRio.Windows.Core.Models.Sync.Exceptions;
using JalleRio.Windows.Common.Core.Entity;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Core.Utils.Sync;
using SyncStep = JalleRio.Windows.Core.Models.Sync.SyncStep;

namespace Lorvino.Pitch.Utils.Sync
{
    /// <summary>
    /// The sync process is the following:
    /// 1. If the lorvino doesn't exist on webplayer yet, create it. If the creation fails, cancel the sync process
    /// 2. If the lorvino is shared publically, the creation step automatically shares the lorvino publically on webplayer
    /// 3. Check the media assets of the lorvino xml from local lorvino store. Upload the media assets which aren't uploaded yet.
    /// 4. Ping the coedit server with the local lorvino xml. The coedit server performs the following steps:
    ///    a. Promote the local xml to the latest hash if the associated lorvino is not on the server yet
    ///    b. Merge the local xml to the latest one if only the associated lorvino xml is changed on the server
    ///    c. Return a result that indicates the state of the lorvino xml after the merge process
    /// 5. If the coedit result indicates that the lorvino is not changed, remove the local changes bit from the coedit session state; do nothing
    ///    if the lorvino is changed, save it to the local lorvino store and reset the local changes bit on coedit session state
    /// </summary>
    public partial class PitchSyncCommand : UploadCommand<PitchUploadCommandState>
    {
        private readonly ILorvinoService lorvinoService;
        private readonly IPitchLorvinoStore lorvinoStore;
        private readonly ILorvinoXmlService lorvinoXmlService;
        private readonly IMediaManager mediaManager;
        private readonly IPdomServiceProvider pdomServiceProvider;
        private readonly ICompressionLibrary compressionLibrary;
        private readonly ILorvinoSyncUtility syncUtility;
        private readonly IPitchCoeditService pitchCoeditService;

        private const double VersionCheckProgressPercentage = 5;
        private const double CheckOnlineMediaAvailabilityProgressPercentage = 25;
        private const double CoeditMediaUploadProgressPercentage = 55;
        private const double CoeditXmlUploadProgressPercentage = 60;
        private const double CoeditFontDownloadProgressPercentage = 65;
        private const double CoeditMediaAvailabilityProgressPercentage = 70;
        private const double CoeditMediaDownloadProgressPercentage = 95;
        private const double CoeditThumbnailsUploadOrDownloadProgressPercentage = 95;
        private const double NoCoeditMediaUploadProgressPercentage = 80;
        private const double NoCoeditCreateRemoteLorvinoProgressPercentage = 85;
        private const double NoCoeditXmlUploadProgressPercentage = 90;
        private const double NoCoeditThumbnailsUploadProgressPercentage = 95;

        public PitchSyncCommand(
            ILorvinoService lorvinoService,
            IPitchLorvinoStore lorvinoStore,
            ILorvinoXmlService lorvinoXmlService,
            IPreviewUploaderService previewUploaderService,
            IMediaUploaderService mediaUploaderService,
            IMediaManager mediaManager,
            IMediaStore mediaStore,
            ICompressionLibrary compressionLibrary,
            IFileManager fileManager,
            IThumbnailImageCache thumbnailImageCache,
            IDiagnosticsLoggingHelper diagnosticsLoggingHelper,
            IStructuredLogging structuredLogging,
            IFolderStore folderStore,
            IPdomServiceProvider pdomServiceProvider,
            IKeyGenerator keyGenerator,
            ILorvinoSyncUtility syncUtility,
            IPitchCoeditService pitchCoeditService,
            IUnneededRemoteLorvinoRemover unneededRemoteLorvinoRemover,
            IMediaUploader mediaUploader,
            LorvinoDescriptor lorvinoDescriptor,
            bool forceSync) : base(
            lorvinoService,
            lorvinoStore,
            lorvinoXmlService,
            previewUploaderService,
            mediaUploaderService,
            mediaManager,
            mediaStore,
            compressionLibrary,
            fileManager,
            thumbnailImageCache,
            diagnosticsLoggingHelper,
            structuredLogging,
            folderStore,
            keyGenerator,
            syncUtility,
            unneededRemoteLorvinoRemover,
            mediaUploader,
            lorvinoDescriptor,
            TriggerLogFieldValues.ProgressButtonState,
            true)
        {
            this.lorvinoService = lorvinoService;
            this.lorvinoStore = lorvinoStore;
            this.lorvinoXmlService = lorvinoXmlService;
            this.mediaManager = mediaManager;
            this.pdomServiceProvider = pdomServiceProvider;
            this.compressionLibrary = compressionLibrary;
            this.syncUtility = syncUtility;
            this.pitchCoeditService = pitchCoeditService;

            State.ForceDownloadLorvino = forceSync;
            // A descriptor without a valid Oid has no online copy yet. It takes the
            // create-and-upload path instead of the coedit merge.
            State.LorvinoNotExist = !LorvinoDescriptor.Oid.IsValid();
        }

        public override double OnlineMediaAvailabilityProgressPercentage => CheckOnlineMediaAvailabilityProgressPercentage;
        /// <summary>
        /// The media upload milestone depends on the path. It is 80 when the lorvino is first
        /// created, because the create, xml and thumbnail steps follow up to 95. It is 55 when
        /// merging through coedit.
        /// </summary>
        public override double LocalMediaUploadProgressPercentage => State.LorvinoNotExist ? NoCoeditMediaUploadProgressPercentage : CoeditMediaUploadProgressPercentage;

        public override async Task RunSyncProcessAsync()
        {
            // The order matters. The xml must be read before media can be listed, and media must
            // be uploaded before the xml is rewritten with their online properties. The rewritten
            // xml is what gets created or merged remotely.
            await syncUtility.RunStepAsync(this, ReadLorvinoXmlAsync);
            await syncUtility.RunStepAsync(this, CheckOnlineMediaAvailabilityAsync);
            NotifyProgressIfNotCancelledNorPaused(OnlineMediaAvailabilityProgressPercentage);
            await UploadMediaFilesAsync();
            await syncUtility.RunStepAsync(this, UpdateLocalLorvinoXmlAsync);

            NotifyProgressIfNotCancelledNorPaused(LocalMediaUploadProgressPercentage);

            // LorvinoNotExist is fixed in the constructor from whether the descriptor's Oid is
            // valid. It is not recomputed after CreateRemoteLorvinoAsync assigns an Oid.
            if (State.LorvinoNotExist)
            {
                await syncUtility.RunStepAsync(this, CreateRemoteLorvinoAsync);
                NotifyProgressIfNotCancelledNorPaused(NoCoeditCreateRemoteLorvinoProgressPercentage);
                await UploadLorvinoForFirstTimeAsync();
            }
            else
            {
                await SyncLorvinoWithCoeditServerAsync();
            }
            // The trailing true is passed only for this step and the thumbnail upload. Its meaning
            // comes from RunStepAsync.
            await syncUtility.RunStepAsync(this, AddToFolderAsync, true);
        }

        public virtual async Task CreateRemoteLorvinoAsync()
        {
            LogCoordinator.SetCurrentStep(SyncStep.CreateRemoteLorvinoStarted);

            // A new online copy is always created Public, whatever the local privacy level. The
            // resulting level is then read back from the server's response.
            var lorvinoV4 = await lorvinoService.CreateRemoteLorvinoAsync(
                LorvinoDescriptor.SchemaVersion,
                DesktopPrivacyLevel.Public,
                CancellationToken,
                LorvinoDescriptor.Title) ?? throw ThrowsCancelledOrCreateSyncFailedException();

            // SyncedVersion starts at 0 for a freshly created online copy. The thumbnail comes
            // from the larger overview preview, if the server returned one.
            LorvinoDescriptor.Oid = lorvinoV4.Oid;
            LorvinoDescriptor.SyncedVersion = 0;
            LorvinoDescriptor.ThumbnailUrl = lorvinoV4.PreviewUrls?.LargerOverview;
            LorvinoDescriptor.PrivacyLevel = lorvinoV4.GetPrivacyLevel();
        }

        protected override async Task ReadLorvinoXml()
        {
            State.LorvinoXml = await lorvinoStore.GetLorvinoXmlContent(LorvinoDescriptor.Lid);
            // The starting hash is taken from the descriptor, not computed from the xml just read.
            // It changes only if media properties are rewritten after upload.
            State.LorvinoXmlHash = LorvinoDescriptor.Hash;

            var pdomObject = pdomServiceProvider.ParseXml(State.LorvinoXml);
            // Only assets with both an online id and url, and a kind other than ExternalAsset or
            // Unknown, become upload candidates. The online asset id is carried over as
            // ResourceId.
            State.MediaEntitiesToUpload = pdomObject.MediaAssets
                .Where(IsNotNullAndLocallySupportedMediaType)
                .Select(x => { var entity = mediaManager.CreateMediaEntity(x.OnlineAssetUrl).ToUploadMediaEntity();
                    entity.ResourceId = x.OnlineAssetId;
                    return entity;
                }).ToArray();
        }

        private bool IsNotNullAndLocallySupportedMediaType(MediaAsset mediaAsset)
        {
            return mediaAsset.OnlineAssetId != null && mediaAsset.OnlineAssetUrl != null &&
                   mediaAsset.Kind != MediaAssetKind.ExternalAsset &&
                   mediaAsset.Kind != MediaAssetKind.Unknown;
        }

        public virtual async Task UploadLorvinoForFirstTimeAsync()
        {
            await syncUtility.RunStepAsync(this, UploadXmlAsync);
            NotifyProgressIfNotCancelledNorPaused(NoCoeditXmlUploadProgressPercentage);
            // The descriptor is saved only after the xml upload step, so the saved hash matches
            // the xml that was sent.
            await UpdateLorvinoDescriptorAfterCreationAsync();
            await syncUtility.RunStepAsync(this, UploadThumbnailsAsync, true);
            NotifyProgressIfNotCancelledNorPaused(NoCoeditThumbnailsUploadProgressPercentage);
        }

        public virtual async Task UploadXmlAndSyncInfoToCoeditServerAsync()
        {
            LogCoordinator.SetCurrentStep(SyncStep.CoeditUploadStarted);

            var localCoeditSessionState = await lorvinoStore.GetLorvinoCoeditSessionStateAsync(LorvinoDescriptor.Lid);

            // A null result from the coedit service is treated as cancellation or failure. The
            // stored SyncInfo is passed through as-is, and is null when no session state exists
            // yet.
            var coeditUploadResult = await pitchCoeditService.UploadLorvinoXmlAsync(LorvinoDescriptor.Oid, State.LorvinoXml, localCoeditSessionState?.SyncInfo)
                                     ?? throw ThrowsCancelledOrCreateSyncFailedException();

            State.IsCoeditMergeSucceded = coeditUploadResult.IsSuccessful;
            State.SyncInfoFromCoeditServer = coeditUploadResult.SyncInfo;
            State.HashFromCoeditServer = coeditUploadResult.Hash;

            // Only a failed merge that is neither forced nor covered by a session state with
            // ContainsLocalChanges == false ends the sync as NoSyncNeeded. A null session state
            // counts as having local changes. A failed merge with the flag false, or with
            // ForceDownloadLorvino set, goes on and saves the server's xml locally.
            if (!State.IsCoeditMergeSucceded && !State.ForceDownloadLorvino && localCoeditSessionState?.ContainsLocalChanges != false)
            {
                throw new SyncProcessException(SyncResult.NoSyncNeeded);
            }

            LogCoordinator.SetCurrentStep(SyncStep.UploadFinished);

            // From here on the server's xml replaces the local one, so it must parse. A null parse
            // result aborts the sync before any local state is touched.
            State.PdomObject = pdomServiceProvider.ParseXml(coeditUploadResult.LorvinoXml);
            if (State.PdomObject == null)
            {
                throw ThrowsCancelledOrCreateSyncFailedException();
            }

            LogCoordinator.SetCurrentStep(SyncStep.LocalUpdateStarted);

            // The coedit session state is reset before the merged xml is saved. If the save then
            // fails, the sync throws with the session state already reset.
            var resetLorvinoCoeditSessionStateResult =
                await lorvinoStore.ResetLorvinoCoeditSessionStateAsync(LorvinoDescriptor.Lid);

            if (!resetLorvinoCoeditSessionStateResult)
            {
                throw ThrowsCancelledOrCreateSyncFailedException();
            }

            var saveLorvinoXmlResult = await lorvinoStore.SaveLorvinoXmlAsync(
                LorvinoDescriptor.Lid,
                coeditUploadResult.LorvinoXml);

            if (!saveLorvinoXmlResult)
            {
                throw ThrowsCancelledOrCreateSyncFailedException();
            }
        }

        public virtual async Task DownloadAllLocallyMissingMediaAsync()
        {
            // progressRatio is expected in 0..1 and is scaled by 25 on top of a base of 70. For
            // example, a ratio of 0.5 reports 70 + 12.5 = 82.5, and a ratio of 1 reports 95.
            Action<double> progress = progressRatio =>
            {
                var currentFileProgress = CheckOnlineMediaAvailabilityProgressPercentage * progressRatio;
                NotifyProgressIfNotCancelledNorPaused(CoeditMediaAvailabilityProgressPercentage +
                                                      currentFileProgress);
            };
            await syncUtility.DownloadAllMediaAsync(this, State.MediaEntitiesToDownload, progress);
        }

        public override void UpdateMediaPropertiesInLorvinoXmlAfterMediaUpload()
        {
            // The xml and its hash are replaced together, so later steps and the session-state
            // hash update see a consistent pair.
            var updatedXmlResult = pdomServiceProvider.UpdateUploadedMediaEntities(State.LorvinoXml, State.UploadedMediaEntities);
            State.LorvinoXml = updatedXmlResult.Xml;
            State.LorvinoXmlHash = updatedXmlResult.Hash;
        }

        public override async Task UpdateLocalLorvinoXmlAsync()
        {
            await base.UpdateLocalLorvinoXmlAsync();
            //set dirty flag after upload of any of lorvino media
            if (State.UploadedMediaEntities.Count > 0)
            {
                await lorvinoStore.UpdateHashInLorvinoCoeditSessionStateAsync(LorvinoDescriptor.Lid, State.LorvinoXmlHash);
            }
        }

        public virtual async Task UpdateLorvinoDescriptorAfterCreationAsync()
        {
            LorvinoDescriptor.Hash = State.LorvinoXmlHash;
            LorvinoDescriptor.UploadedHash = State.LorvinoXmlHash;
            LorvinoDescriptor.IsLorvinoDescriptorDownloadedFromServer = true;
            // An Unknown privacy level after creation falls back to OnlyLorvinoOwner. Only in
            // that case is ForceSynchronization cleared.
            if (LorvinoDescriptor.PrivacyLevel == DesktopPrivacyLevel.Unknown)
            {
                LorvinoDescriptor.PrivacyLevel = DesktopPrivacyLevel.OnlyLorvinoOwner;
                LorvinoDescriptor.ForceSynchronization = false;
            }
            await lorvinoStore.SaveLorvinoDescriptorWithDefaultCoeditSessionStateAsync(LorvinoDescriptor);
        }

        public virtual async Task UpdateLorvinoDescriptorAfterSyncWithCoeditServerAsync()
        {
            // After a successful coedit sync the local copy equals the server's. Local changes are
            // cleared, and both descriptor hashes take the hash the server returned.
            var coeditSessionState = new PitchLorvinoCoeditSessionState
            {
                ContainsLocalChanges = false,
                SyncInfo = State.SyncInfoFromCoeditServer,
                ContentHash = State.HashFromCoeditServer
            };
            LorvinoDescriptor.Hash = State.HashFromCoeditServer;
            LorvinoDescriptor.UploadedHash = State.HashFromCoeditServer;
            await lorvinoStore.SaveLorvinoDescriptorAndCoeditSessionStateAsync(LorvinoDescriptor, coeditSessionState);
        }
    }
}
