using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;

namespace JalleRio.Windows.Core.Utils.Sync
{
    /// <summary>
    /// Uploads a presentation: the steps every product shares (reading the local xml, uploading its
    /// local media and writing their online addresses back, first upload of the xml and the
    /// thumbnail, adding to the folder). The product's command orders the steps in
    /// <see cref="SyncCommand.RunSyncProcessAsync"/>.
    /// </summary>
    /// <typeparam name="T">The state kept between the steps.</typeparam>
    public abstract class UploadCommand<T> : SyncCommand
        where T : UploadCommandState, new()
    {
        private const int MediaUploadIdLength = 16;

        private readonly ILorvinoStore lorvinoStore;
        private readonly ILorvinoXmlService lorvinoXmlService;
        private readonly IPreviewUploaderService previewUploaderService;
        private readonly IMediaUploaderService mediaUploaderService;
        private readonly IMediaManager mediaManager;
        private readonly IMediaStore mediaStore;
        private readonly ICompressionLibrary compressionLibrary;
        private readonly IFileManager fileManager;
        private readonly IThumbnailImageCache thumbnailImageCache;
        private readonly IFolderStore folderStore;
        private readonly IKeyGenerator keyGenerator;
        private readonly IUnneededRemoteLorvinoRemover unneededRemoteLorvinoRemover;
        private readonly bool removeCreatedRemoteLorvinoOnFailure;
        private readonly Oid originalOid;
        private readonly uint? originalSyncedVersion;

        /// <param name="trigger">What started the sync, for the log.</param>
        /// <param name="removeCreatedRemoteLorvinoOnFailure">When the online copy was created by this
        /// command but the sync then failed before the descriptor was saved with it, the copy is
        /// handed to the unneeded remote remover and the descriptor made local again.</param>
        protected UploadCommand(
            ILorvinoService lorvinoService,
            ILorvinoStore lorvinoStore,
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
            IKeyGenerator keyGenerator,
            ILorvinoSyncUtility syncUtility,
            IUnneededRemoteLorvinoRemover unneededRemoteLorvinoRemover,
            IMediaUploader mediaUploader,
            LorvinoDescriptor lorvinoDescriptor,
            TriggerLogFieldValues trigger,
            bool removeCreatedRemoteLorvinoOnFailure)
            : base(structuredLogging, diagnosticsLoggingHelper, lorvinoDescriptor, SyncAction.Upload, trigger)
        {
            this.lorvinoStore = lorvinoStore;
            this.lorvinoXmlService = lorvinoXmlService;
            this.previewUploaderService = previewUploaderService;
            this.mediaUploaderService = mediaUploaderService;
            this.mediaManager = mediaManager;
            this.mediaStore = mediaStore;
            this.compressionLibrary = compressionLibrary;
            this.fileManager = fileManager;
            this.thumbnailImageCache = thumbnailImageCache;
            this.folderStore = folderStore;
            this.keyGenerator = keyGenerator;
            this.unneededRemoteLorvinoRemover = unneededRemoteLorvinoRemover;
            this.removeCreatedRemoteLorvinoOnFailure = removeCreatedRemoteLorvinoOnFailure;
            originalOid = lorvinoDescriptor.Oid;
            originalSyncedVersion = lorvinoDescriptor.SyncedVersion;
        }

        public T State { get; } = new T();

        /// <summary>
        /// Progress reached when the media already online have been sorted out.
        /// </summary>
        public abstract double OnlineMediaAvailabilityProgressPercentage { get; }

        /// <summary>
        /// Progress reached when every local media file has been uploaded.
        /// </summary>
        public abstract double LocalMediaUploadProgressPercentage { get; }

        public Task ReadLorvinoXmlAsync()
        {
            return ReadLorvinoXml();
        }

        /// <summary>
        /// Fills State with the local xml, its hash and the media it uses.
        /// </summary>
        protected abstract Task ReadLorvinoXml();

        /// <summary>
        /// Rewrites State's xml (and hash) so it points at the uploaded media.
        /// </summary>
        public abstract void UpdateMediaPropertiesInLorvinoXmlAfterMediaUpload();

        /// <summary>
        /// Keeps only the media that exist solely on this machine; the others are online already.
        /// </summary>
        public Task CheckOnlineMediaAvailabilityAsync()
        {
            State.MediaEntitiesToUpload = State.MediaEntitiesToUpload
                .Where(entity => entity.Url != null && mediaManager.IsLocalUrl(entity.Url) && !State.UploadedMediaEntities.ContainsKey(entity.Url))
                .GroupBy(entity => entity.Url)
                .Select(group => group.First())
                .ToList();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Uploads the local media files one by one; State.UploadedMediaEntities maps each local
        /// url to the uploaded media. Any failure ends the sync.
        /// </summary>
        public async Task UploadMediaFilesAsync()
        {
            var toUpload = State.MediaEntitiesToUpload.ToList();
            var startPercentage = OnlineMediaAvailabilityProgressPercentage;
            var step = toUpload.Count == 0 ? 0 : (LocalMediaUploadProgressPercentage - startPercentage) / toUpload.Count;
            for (var i = 0; i < toUpload.Count; i++)
            {
                CancellationToken.ThrowIfCancellationRequested();
                State.UploadedMediaEntities[toUpload[i].Url] = await UploadMediaFileAsync(toUpload[i]);
                NotifyProgressIfNotCancelledNorPaused(startPercentage + (step * (i + 1)));
            }
        }

        /// <summary>
        /// Writes the uploaded media's addresses into the xml, saves it locally and tells the open
        /// editor.
        /// </summary>
        public virtual async Task UpdateLocalLorvinoXmlAsync()
        {
            if (State.UploadedMediaEntities.Count == 0)
            {
                return;
            }

            UpdateMediaPropertiesInLorvinoXmlAfterMediaUpload();
            if (!await lorvinoStore.SaveLorvinoXmlAsync(LorvinoDescriptor.Lid, State.LorvinoXml))
            {
                throw ThrowsCancelledOrCreateSyncFailedException();
            }

            LorvinoDescriptor.LorvinoState.NotifyMediaUploaded(State.UploadedMediaEntities);
        }

        /// <summary>
        /// Uploads the whole xml to the presentation's online copy (first upload).
        /// </summary>
        public async Task UploadXmlAsync()
        {
            var compressedXml = compressionLibrary.CompressWithZlibAndConvertToBase64(State.LorvinoXml);
            var result = await lorvinoXmlService.UploadLorvinoXmlAsync(LorvinoDescriptor.Oid, compressedXml);
            if (result == null || !result.IsValidResult())
            {
                throw ThrowsCancelledOrCreateSyncFailedException();
            }
        }

        /// <summary>
        /// Uploads the locally saved preview image, when there is one, as the form field the
        /// editor's previews use for it ("data_3", base64).
        /// </summary>
        public async Task UploadThumbnailsAsync()
        {
            var thumbnailPath = thumbnailImageCache.GetPreviewThumbnailPath(LorvinoDescriptor.Lid);
            if (thumbnailPath == null || !fileManager.FileExists(thumbnailPath))
            {
                return;
            }

            var form = "data_3=" + Uri.EscapeDataString(Convert.ToBase64String(fileManager.ReadAllBytes(thumbnailPath)));
            if (!await previewUploaderService.UploadAsync(LorvinoDescriptor.Oid, Encoding.ASCII.GetBytes(form), CancellationToken))
            {
                throw ThrowsCancelledOrCreateSyncFailedException();
            }
        }

        public Task AddToFolderAsync()
        {
            return folderStore.AddLorvinoToFolderIfAssignedAsync(LorvinoDescriptor, CancellationToken);
        }

        protected override void OnFinished(SyncResult result)
        {
            var createdHere = State.LorvinoNotExist && LorvinoDescriptor.Oid.IsValid() &&
                              !LorvinoDescriptor.IsLorvinoDescriptorDownloadedFromServer;
            if (removeCreatedRemoteLorvinoOnFailure && createdHere &&
                result != SyncResult.Success && result != SyncResult.NoSyncNeeded)
            {
                unneededRemoteLorvinoRemover.AddUnneededRemoteLorvino(LorvinoDescriptor.Oid);
                LorvinoDescriptor.Oid = originalOid;
                LorvinoDescriptor.SyncedVersion = originalSyncedVersion;
            }
        }

        private async Task<UploadMediaEntity> UploadMediaFileAsync(UploadMediaEntity entity)
        {
            var path = Path.Combine(mediaStore.GetMediaLibraryPath(LorvinoDescriptor.Lid), entity.FileName);
            if (!fileManager.FileExists(path))
            {
                throw ThrowsCancelledOrCreateSyncFailedException();
            }

            var file = new EditorMediaUploadFile(keyGenerator.GenerateRandomKey(MediaUploadIdLength))
            {
                Path = path,
                Name = entity.FileName,
                Size = fileManager.GetFileSize(path),
                MediaUrl = entity.Url
            };

            var token = await mediaUploaderService.InitializeUploadAsync(file);
            if (token == null || !token.IsValidResult())
            {
                throw ThrowsCancelledOrCreateSyncFailedException();
            }

            file.UploadToken = token.Content;
            var location = await mediaUploaderService.UploadAsync(file, token.Content, CancellationToken, null);
            if (location == null || !location.IsValidResult())
            {
                throw ThrowsCancelledOrCreateSyncFailedException();
            }

            var finalized = await mediaUploaderService.FinalizeUploadAsync<MediaUploadResult>(file, token.Content);
            if (finalized == null || !finalized.IsValidResult())
            {
                throw ThrowsCancelledOrCreateSyncFailedException();
            }

            return new UploadMediaEntity
            {
                ResourceId = entity.ResourceId,
                Url = finalized.Content.MediaUrl,
                FileName = entity.FileName
            };
        }
    }
}
