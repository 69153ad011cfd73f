/*
 * Answers the editor's requests about the open document. It returns metadata, loads the document
 * XML together with its co-edit session state, renames the document, and saves XML and preview
 * images locally with an optional upload. Each save writes to the local store first. An upload
 * runs only after that write succeeds, and the updated descriptor fields are then persisted
 * together with the session state. The public Save methods wrap the shared WithOptionalUpload
 * workers with start and result logging. Every method reads and changes the LorvinoDescriptor
 * property in place, so successive calls see each other's changes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Lorvino.Pitch.Interfaces.Lorvino;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Enums;
using Lorvino.Pitch.Utils.Cef.Generated;
using Lorvino.Pitch.Utils.Interfaces;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Common.Services.Utils;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
    public class LorvinoProvider : EditorServiceProviderBase, ILorvinoProvider
    {
        readonly IPitchLorvinoStore lorvinoStore;
        readonly IThumbnailImageCache thumbnailImageCache;
        readonly IConnectionHealthChecker connectionHealthChecker;
        readonly JalleRio.Windows.Common.Services.Interfaces.IHttpContentCreator httpContentCreator;
        readonly ILorvinoDescriptorSyncManager lorvinoDescriptorSyncManager;
        readonly ICompressionLibrary compressionLibrary;
        readonly ILorvinoXmlService lorvinoXmlService;
        readonly IPreviewUploaderService previewUploaderService;
        readonly ISyncedLorvinoCountDisplayer syncedLorvinoCountDisplayer;
        readonly IFolderStore folderStore;
        readonly ILorvinoService lorvinoService;
        /// <summary>
        /// Receives the Oid of a remote copy when SaveLorvinoXml fails to delete it after a failed
        /// save.
        /// </summary>
        readonly IUnneededRemoteLorvinoRemover unneededRemoteLorvinoRemover;
        readonly IStructuredLogging structuredLogging;

        /// <summary>
        /// Only stores the injected services; all the work happens in the methods below.
        /// </summary>
        public LorvinoProvider(IPitchLorvinoStore lorvinoStore,
        IThumbnailImageCache thumbnailImageCache,
        IHttpContentCreator httpContentCreator,
        IConnectionHealthChecker connectionHealthChecker,
        ILorvinoDescriptorSyncManager lorvinoDescriptorSyncManager,
        ICompressionLibrary compressionLibrary,
        ILorvinoXmlService lorvinoXmlService,
        IPreviewUploaderService previewUploaderService,
        ISyncedLorvinoCountDisplayer syncedLorvinoCountDisplayer,
        IFolderStore folderStore,
        ILorvinoService lorvinoService,
        IUnneededRemoteLorvinoRemover unneededRemoteLorvinoRemover,
        IStructuredLogging structuredLogging)
        {
            this.lorvinoStore = lorvinoStore;
            this.thumbnailImageCache = thumbnailImageCache;
            this.connectionHealthChecker = connectionHealthChecker;
            this.httpContentCreator = httpContentCreator;
            this.lorvinoDescriptorSyncManager = lorvinoDescriptorSyncManager;
            this.compressionLibrary = compressionLibrary;
            this.lorvinoXmlService = lorvinoXmlService;
            this.previewUploaderService = previewUploaderService;
            this.syncedLorvinoCountDisplayer = syncedLorvinoCountDisplayer;
            this.folderStore = folderStore;
            this.lorvinoService = lorvinoService;
            this.unneededRemoteLorvinoRemover = unneededRemoteLorvinoRemover;
            this.structuredLogging = structuredLogging;
        }

        /// <summary>
        /// Builds the metadata synchronously from the descriptor and wraps it in a Task through
        /// ToTaskResult.
        /// </summary>
        public Task<LorvinoMetadata> GetMetadata()
        {
            return EditorServiceProviderExtensions.ToTaskResult(this.LorvinoDescriptor.ToLorvinoMetadata());
        }

        /// <summary>
        /// Awaits the XML first and then the session state, one after the other, both keyed by the
        /// descriptor's Lid. It then casts the stored state into the editor-facing
        /// LocallyStoredSessionState.
        /// </summary>
        public async Task<LoadLorvinoResult> LoadLorvinoXml()
        {
            string lorvinoXml = await this.lorvinoStore.GetLorvinoXmlContent(this.LorvinoDescriptor.Lid);
            PitchLorvinoCoeditSessionState coeditSessionState = await this.lorvinoStore.GetLorvinoCoeditSessionStateAsync(this.LorvinoDescriptor.Lid);

            return new LoadLorvinoResult
            {
                lorvinoXml = lorvinoXml,
                locallyStoredSessionState = (LocallyStoredSessionState)coeditSessionState
            };
        }

        /// <summary>
        /// Returns false for a null, empty or whitespace-only title and leaves the descriptor
        /// untouched. Every other title returns true, including an unchanged title, which does
        /// nothing. When the title changes, it is set and IsRenamed is flagged before the remote
        /// rename is awaited. The local title therefore changes even if the remote call then
        /// throws.
        /// </summary>
        public async Task<bool> SaveLorvinoTitle(string newTitle)
        {
            if (string.IsNullOrWhiteSpace(newTitle))
            {
                return false;
            }

            if (this.LorvinoDescriptor.Title != newTitle)
            {
                this.LorvinoDescriptor.Title = newTitle;
                this.LorvinoDescriptor.IsRenamed = true;
                await this.lorvinoDescriptorSyncManager.RenameRemoteLorvinoAsync(this.LorvinoDescriptor);
            }

            return true;
        }

        /// <summary>
        /// Saves the preview locally and also starts an upload.
        /// </summary>
        public async Task SavePreviewImages(PreviewData previewData)
        {
            await this.SavePreviewImagesWithOptionalUpload(previewData, true);
        }

        /// <summary>
        /// Local-only variant that never uploads.
        /// </summary>
        public async Task SavePreviewImagesToLocalStore(PreviewData previewData)
        {
            await this.SavePreviewImagesWithOptionalUpload(previewData, false);
        }

        /// <summary>
        /// Form-url-encodes the whole PreviewData for upload. It then decodes data_3 from base64 as
        /// the thumbnail and caches it under the descriptor's Lid. PreviewSaveNeeded is cleared
        /// only when the cache returns a non-null URI. Every path that completes returns
        /// SaveResult.Success, whether or not the upload or the thumbnail cache worked.
        /// </summary>
        public virtual async Task<SaveResult> SavePreviewImagesWithOptionalUpload(PreviewData previewData, bool upload)
        {
            byte[] encodedData = await this.httpContentCreator.CreateFormUrlEncodedContentFromObject(previewData).ReadAsByteArrayAsync();

            // Fire-and-forget: the upload's bool result and any failure never reach this method,
            // and the upload runs alongside the thumbnail save below.
            if (upload) this.UploadLorvinoPreviews(encodedData).Forget();

            // Convert.FromBase64String throws on null or malformed input, which ends the method
            // before the thumbnail is cached.
            byte[] previewImage = Convert.FromBase64String(previewData.data_3);
            var savedThumbnailUri = await this.thumbnailImageCache.SavePreviewThumbnailAsync(this.LorvinoDescriptor.Lid, previewImage);

            if (savedThumbnailUri != null)
            {
                this.LorvinoDescriptor.LorvinoState.PreviewSaveNeeded = false;
            }

            return SaveResult.Success;
        }

        /// <summary>
        /// Full save with upload. If the result is anything but Success while
        /// IsTemplateChooserVisible is still set, the descriptor is unlinked from its remote copy
        /// by clearing Oid, PrivacyLevel and SyncedVersion. The remote copy is then deleted, and a
        /// failed delete is handed to unneededRemoteLorvinoRemover.
        /// </summary>
        public async Task<SaveResult> SaveLorvinoXml(string lorvinoXml, LocallyStoredSessionState sessionState)
        {
            this.LogLorvinoSaveStarted();

            var result = await this.SaveLorvinoXmlWithOptionalUpload(lorvinoXml, sessionState, true);

            if (result != PitchSaveLorvinoDataResult.Success && this.LorvinoDescriptor.IsTemplateChooserVisible)
            {
                // Captured before Oid is nulled so the delete call can still target it.
                var oid = this.LorvinoDescriptor.Oid;

                this.LorvinoDescriptor.Oid = null;
                this.LorvinoDescriptor.PrivacyLevel = DesktopPrivacyLevel.Undefined;
                this.LorvinoDescriptor.SyncedVersion = null;

                var remoteDeleteSucceeded = await this.lorvinoService.DeleteRemoteLorvinoAsync(oid);
                if(!remoteDeleteSucceeded)
                {
                    this.unneededRemoteLorvinoRemover.AddUnneededRemoteLorvino(oid);
                }
            }

            // Logged after the unlinking, so on that path the entry's ids reflect the cleared Oid.
            this.LogLorvinoSaveResult(result);

            // Every non-Success result maps to FailWithUploadAttempt; for example, both
            // SaveLorvinoXmlFailed and UploadLorvinoXmlFailed do.
            return result == PitchSaveLorvinoDataResult.Success ? SaveResult.Success : SaveResult.FailWithUploadAttempt;
        }

        /// <summary>
        /// Same flow as SaveLorvinoXml but with upload off and no template-chooser unlinking; the
        /// result mapping is identical.
        /// </summary>
        public async Task<SaveResult> SaveLorvinoXmlToLocalStore(string lorvinoXml, LocallyStoredSessionState sessionState)
        {
            this.LogLorvinoSaveStarted();
            var result = await this.SaveLorvinoXmlWithOptionalUpload(lorvinoXml, sessionState, false);
            this.LogLorvinoSaveResult(result);
            return result == PitchSaveLorvinoDataResult.Success ? SaveResult.Success : SaveResult.FailWithUploadAttempt;
        }

        /// <summary>
        /// A failed local write returns SaveLorvinoXmlFailed and changes nothing else. With upload
        /// on, a failed upload returns UploadLorvinoXmlFailed even though the local XML is already
        /// written, and it skips every descriptor update below. sessionState is dereferenced on the
        /// success path, so it must not be null there.
        /// </summary>
        public virtual async Task<PitchSaveLorvinoDataResult> SaveLorvinoXmlWithOptionalUpload(string lorvinoXml, LocallyStoredSessionState sessionState, bool upload)
        {
            var saveSuccess = await this.lorvinoStore.SaveLorvinoXmlAsync(this.LorvinoDescriptor.Lid, lorvinoXml);

            if (saveSuccess)
            {
                if (upload)
                {
                    var uploadSuccess = await this.UploadLorvinoXmlAsync(lorvinoXml);
                    if (!uploadSuccess)
                    {
                        return PitchSaveLorvinoDataResult.UploadLorvinoXmlFailed;
                    }
                }

                // Runs before the descriptor is persisted, so the IsTemplateChooserVisible flag it
                // clears is included in the descriptor saved below.
                this.UpdateLorvinoCountDisplay();

                // With local changes reported, Hash and UploadedHash keep their previous values.
                // Otherwise both take contentHash: for example, contentHash "abc" with
                // containsLocalChanges false sets both to "abc".
                if (!sessionState.containsLocalChanges)
                {
                    this.LorvinoDescriptor.Hash = sessionState.contentHash;
                    this.LorvinoDescriptor.UploadedHash = sessionState.contentHash;
                }
                this.LorvinoDescriptor.LastModifiedAt = DateTimeExtensions.NowBudapestLocalTime();
                // Not awaited: the folder assignment runs alongside the descriptor save, and its
                // outcome does not affect the returned result.
                this.folderStore.AddLorvinoToFolderIfAssignedAsync(LorvinoDescriptor, CancellationToken.None).Forget();
                // The explicit operator in LocallyStoredSessionState copies contentHash, syncInfo
                // and containsLocalChanges into the stored state.
                return await this.lorvinoStore.SaveLorvinoDescriptorAndCoeditSessionStateAsync(this.LorvinoDescriptor, (PitchLorvinoCoeditSessionState)sessionState);
            }

            return PitchSaveLorvinoDataResult.SaveLorvinoXmlFailed;
        }

        /// <summary>
        /// Returns true only when the app is online, the Oid is valid and the service result passes
        /// IsValidResult. The XML is zlib-compressed and base64-encoded before it is sent. When
        /// offline or without a valid Oid, it returns false without calling the service, and the
        /// caller reports that as UploadLorvinoXmlFailed.
        /// </summary>
        public virtual async Task<bool> UploadLorvinoXmlAsync(string lorvinoXml)
        {
            if (this.connectionHealthChecker.IsOnline && this.LorvinoDescriptor.Oid.IsValid())
            {
                var compressedLorvinoXml = this.compressionLibrary.CompressWithZlibAndConvertToBase64(lorvinoXml);
                var uploadResult = await this.lorvinoXmlService.UploadLorvinoXmlAsync(this.LorvinoDescriptor.Oid, compressedLorvinoXml);

                if (uploadResult.IsValidResult())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uploads only when online; otherwise it returns false without calling the uploader.
        /// </summary>
        public virtual async Task<bool> UploadLorvinoPreviews(byte[] previews)
        {
            if (this.connectionHealthChecker.IsOnline)
            {
                return await this.previewUploaderService.UploadAsync(this.LorvinoDescriptor.Oid, previews, CancellationToken.None);
            }

            return false;
        }

        /// <summary>
        /// Acts only while IsTemplateChooserVisible is true. It clears the flag and adds one to
        /// both synced counts, so counts 4 and 2 become 5 and 3. Later saves leave the counts
        /// alone.
        /// </summary>
        public virtual void UpdateLorvinoCountDisplay()
        {
            if (this.LorvinoDescriptor.IsTemplateChooserVisible)
            {
                this.LorvinoDescriptor.IsTemplateChooserVisible = false;
                syncedLorvinoCountDisplayer.SyncedLorvinoCount++;
                syncedLorvinoCountDisplayer.OwnedSyncedLorvinoCount++;
            }
        }

        /// <summary>
        /// Logs an automatic pitch_save start entry carrying the document's ids and details.
        /// </summary>
        void LogLorvinoSaveStarted()
        {
            structuredLogging
                .Create(ActionLogFieldValues.pitch_save, ObjectLogFieldValues.lorvino, TriggerLogFieldValues.auto)
                .WithLorvinoIds(this.LorvinoDescriptor)
                .WithDetailedLorvinoInfo(this.LorvinoDescriptor)
                .LogWithStatus(StatusLogFieldValues.start);
        }

        /// <summary>
        /// Reads the status and optional error code from the
        /// LogStatusInformationWithErrorCodeAttribute on the result value. The error code is
        /// attached only when it has a value. The attribute is dereferenced without a check, so
        /// each result passed in needs it.
        /// </summary>
        void LogLorvinoSaveResult(PitchSaveLorvinoDataResult result)
        {
            var statusAttribute = result.GetAttribute<LogStatusInformationWithErrorCodeAttribute>();

            var entry = structuredLogging
                .Create(ActionLogFieldValues.pitch_save, ObjectLogFieldValues.lorvino, TriggerLogFieldValues.auto)
                .WithLorvinoIds(this.LorvinoDescriptor)
                .WithDetailedLorvinoInfo(this.LorvinoDescriptor);

            if (statusAttribute.ErrorCode.HasValue)
            {
                entry = entry.WithErrorCode(statusAttribute.ErrorCode.Value);
            }

            entry.LogWithStatus(statusAttribute.Status);
        }
    }
}
