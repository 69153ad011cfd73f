/*
 * Runs media inserts for the editor. Each request gets a MediaUploadToken, stored in a dictionary
 * under its Token string, and callers poll GetUploadStatus, which runs the handler for the token's
 * current phase to report progress and sometimes start the next step. A file either goes straight
 * into the local media store under a //lorvino-local URL, or is initialised, uploaded (with
 * progress kept in a progress store) and finalised through the uploader service. When conversion
 * is required, the poll that sees UPLOAD_DONE starts the conversion without awaiting it. Later
 * CONVERTING polls check the job, and a finished job is finished on the service, its entities
 * downloaded, and the phase moved to CONVERSION_DONE. Failures are stored on the token instead of
 * thrown, so the next poll reports them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Common.Services.Models.Tokens;
using JalleRio.Windows.Common.Services.Utils;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Helpers;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.Platform;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Modules.PluginSystem.Interfaces;
using Lorvino.Pitch.Presenters.Utils;
using Lorvino.Pitch.Utils.Cef.Generated;
using Lorvino.Pitch.Utils.Exceptions;
using Lorvino.Pitch.Utils.Interfaces;
using Lorvino.Pitch.Utils.IO;
using Interlocked = System.Threading.Interlocked;

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
    /// <summary>
    /// Besides the upload pipeline, it serves the editor's file-open dialog and builds the local
    /// URLs used for media that has not been uploaded.
    /// </summary>
    public class MediaUploadProvider : EditorServiceProviderBase, IMediaUploadProvider
    {
        private readonly IFileManager fileManager;
        private readonly IMediaStore mediaStore;
        private readonly IMediaManager mediaManager;

        /// <summary>
        /// Extensions are lower case with a leading dot. IsPPT lowers its input before comparing
        /// against PptExtensions, and GetSupportedExtensions joins these arrays into the dialog
        /// filter.
        /// </summary>
        private readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".gif", ".png", ".bmp" };
        private readonly string[] VideoExtensions = { ".mp4" };
        private readonly string[] PdfExtensions = { ".pdf" };
        private readonly string[] PptExtensions = { ".ppt", ".pptx" };

        /// <summary>
        /// These are translation keys, not display text: LaunchFileInsertDialog passes the chosen
        /// one to translationManager.GetTranslation to get the filter label.
        /// </summary>
        private const string FilterStringAllSupportedImages = "FilterStringAllSupportedImages";
        private const string FilterStringAllSupportedVideoFiles = "FilterStringAllSupportedVideoFiles";
        private const string FilterStringPowerpointFiles = "FilterStringPowerpointFiles";

        /// <para>source={0} =&gt; Url of the uploaded file</para>
        /// <para>force=post =&gt; Just a parameter in the request</para>
        /// <para>editorversion=2 =&gt; Just a param for unambiguity (All other versions must be in this state)</para>
        private const string ConversionParams = "source={0}&force=post&editorversion=2";
        /// <para>results={0} =&gt; Result URLs of the converted files(prom/pdf/gif etc.)</para>
        /// <para>editorversion=2 =&gt; Just a param for unambiguity (All other versions must be in this state)</para>
        private const string FinishParams = "results={0}&editorversion=2";

        private readonly IPitchMediaUploadProgressStore mediaUploadProgressStore;
        private readonly ITranslationManager translationManager;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly IDialogDisplayer dialogDisplayer;
        private readonly IMediaUploaderService mediaUploaderService;
        private readonly IMediaUploadUtility mediaUploadUtility;
        private readonly IConversionService conversionService;
        private readonly IDiagnosticsLoggingHelper diagnosticsLoggingHelper;
        private readonly ISerializationHelper serializationHelper;
        private readonly IPdfToSwfMediaHelper pdfToSwfMediaHelper;
        private readonly IPitchLorvinoWindowManager pitchLorvinoWindowManager;
        private readonly IStructuredLogging structuredLogging;
        private readonly IUserStoragePathProvider userStoragePathProvider;

        /// <summary>
        /// Live uploads keyed by token string. An entry is removed when a poll reports UPLOAD_DONE
        /// without conversion, or CONVERSION_DONE. Tokens in the ERROR state stay, so later polls
        /// keep returning their error.
        /// </summary>
        private Dictionary<string, MediaUploadToken> uploadInfos;

        /// <summary>
        /// This has to contain every possible upload phase
        /// </summary>
        private Dictionary<MediaUploadPhase, Func<MediaUploadToken, Task<MediaUploadState>>> phaseAction;
        /// <summary>
        /// Some editor assets require special treatment for the number of inserted media assets.
        /// </summary>
        private Dictionary<string, Func<MediaUploadToken, CheckConversionResult, IEnumerable<MediaEntity>>> customMediaInsertHandler;
        public MediaUploadProvider(
            IMediaStore mediaStore,
            IMediaManager mediaManager,
            IFileManager fileManager,
            IMediaUploaderService mediaUploaderService,
            IMediaUploadUtility mediaUploadUtility,
            IConversionService conversionService,
            IDiagnosticsLoggingHelper diagnosticsLoggingHelper,
            IPitchMediaUploadProgressStore mediaUploadProgressStore,
            ITranslationManager translationManager,
            IConnectionHealthChecker connectionHealthChecker,
            IDialogDisplayer dialogDisplayer,
            ISerializationHelper serializationHelper,
            IPdfToSwfMediaHelper pdfToSwfMediaHelper,
            IPitchLorvinoWindowManager pitchLorvinoWindowManager,
            IStructuredLogging structuredLogging,
            IUserStoragePathProvider userStoragePathProvider)
        {
            this.fileManager = fileManager;
            this.mediaStore = mediaStore;
            this.mediaManager = mediaManager;
            this.mediaUploaderService = mediaUploaderService;
            this.mediaUploadUtility = mediaUploadUtility;
            this.conversionService = conversionService;
            this.diagnosticsLoggingHelper = diagnosticsLoggingHelper;
            this.mediaUploadProgressStore = mediaUploadProgressStore;
            this.translationManager = translationManager;
            this.connectionHealthChecker = connectionHealthChecker;
            this.dialogDisplayer = dialogDisplayer;
            this.serializationHelper = serializationHelper;
            this.pdfToSwfMediaHelper = pdfToSwfMediaHelper;
            this.pitchLorvinoWindowManager = pitchLorvinoWindowManager;
            this.structuredLogging = structuredLogging;
            this.userStoragePathProvider = userStoragePathProvider;

            this.uploadInfos = new Dictionary<string, MediaUploadToken>();
            // GetUploadStatus indexes this table directly, so a phase without an entry would throw
            // KeyNotFoundException instead of returning a status.
            phaseAction = this.CreatePhaseProvider();

            customMediaInsertHandler = CreateCustomMediaToInsertHandler();
        }

        private Dictionary<MediaUploadPhase, Func<MediaUploadToken, Task<MediaUploadState>>> CreatePhaseProvider()
        {
            return new Dictionary<MediaUploadPhase, Func<MediaUploadToken, Task<MediaUploadState>>>
            {
                {
                    MediaUploadPhase.UPLOADING, (uploadInfo) =>
                    {
                        MediaUploadState returnValue = new MediaUploadState();
                        // Progress is written by the observer created in UploadMediaFile. Before
                        // the first report there is no entry, so the percentage falls back to 0.
                        var uploadProgress = mediaUploadProgressStore.GetLatestProgress(uploadInfo.Token);
                        returnValue.uploadPercentCompleted = (float) (uploadProgress?.ProgressValue ?? 0f);
                        return returnValue.ToTaskResult();
                    }
                },
                {
                    MediaUploadPhase.PREPROCESSING, (uploadInfo) =>
                    {
                        // Initialising the upload or preparing the local entity has no measurable
                        // progress, so it always reports 0.
                        return new MediaUploadState() { uploadPercentCompleted = 0.0F }.ToTaskResult();
                    }
                },
                {
                    MediaUploadPhase.CONVERTING, async (uploadInfo) =>
                    {
                        return await this.OnConvertingPhase(uploadInfo);
                    }
                },
                {
                    MediaUploadPhase.UPLOAD_FINALIZING,  (uploadInfo) =>
                    {
                        // The progress entry is no longer needed once the upload has left the
                        // UPLOADING phase, so it is dropped here.
                        mediaUploadProgressStore.Remove(uploadInfo.Token);
                        return new MediaUploadState().ToTaskResult();
                    }
                },
                {
                    MediaUploadPhase.UPLOAD_DONE,  (uploadInfo) =>
                    {
                        mediaUploadProgressStore.Remove(uploadInfo.Token);

                        var state = new MediaUploadState();
                        if (uploadInfo.Result != null)
                            state.uploadResult = uploadInfo.Result;

                        // ConvertMedia sets the phase to CONVERTING before its first await, so
                        // this branch runs only once per token and the next poll lands in the
                        // CONVERTING handler. The token stays registered until conversion
                        // finishes. For UploadFromUrl tokens, UploadFile is null, so ConvertMedia
                        // fetches a fresh start token instead of finalising an upload.
                        if (uploadInfo.ConversionRequirement != ConversionRequirement.NONE)
                            ConvertMedia(uploadInfo, uploadInfo.Result.media_url, uploadInfo.UploadFile).Forget();
                        else
                            uploadInfos.Remove(uploadInfo.Token);

                        return state.ToTaskResult();
                    }
                },
                {
                    MediaUploadPhase.CONVERSION_DONE,  (uploadInfo) =>
                    {
                        var state = new MediaUploadState();
                        if (uploadInfo.Result != null)
                            state.uploadResult = uploadInfo.Result;

                        if (uploadInfo.Conversion != null)
                            state.conversionResult = uploadInfo.Conversion;

                        // After this poll the id is unknown, so a further GetUploadStatus call for
                        // it returns null.
                        uploadInfos.Remove(uploadInfo.Token);

                        return state.ToTaskResult();
                    }
                }
            };
        }

        /// <summary>
        /// Until ConvertMedia has stored a ConversionProgressToken, this only echoes the upload
        /// result and leaves ConversionJobSuccess null. After that, each poll checks the job: null
        /// means still running, false means failed, true means finished. On success, finalisation
        /// starts unawaited, and the phase stays CONVERTING until it completes, so further polls
        /// check again. The IsFinalizeConversionRunning guard keeps those polls from finalising
        /// twice.
        /// </summary>
        public virtual async Task<MediaUploadState> OnConvertingPhase(MediaUploadToken uploadInfo)
        {
            var state = new MediaUploadState();
            if (uploadInfo.ConversionProgressToken != null)
            {
                var checkConversionResult = await CheckConversion(uploadInfo);
                state.ConversionJobSuccess = checkConversionResult?.JobSucceeded;

                if ((checkConversionResult?.JobSucceeded ?? false) == true)
                {
                    FinalizeConversionProcess(uploadInfo, checkConversionResult).Forget();
                }
            }

            if (uploadInfo.Result != null)
                state.uploadResult = uploadInfo.Result;

            return state;
        }

        /// <summary>
        /// Only PowerPoint uploads get extra entities, one SWF per slide; the CheckConversionResult
        /// argument is not used by either handler.
        /// </summary>
        private Dictionary<string, Func<MediaUploadToken, CheckConversionResult, IEnumerable<MediaEntity>>> CreateCustomMediaToInsertHandler()
        {
            // Extensions match ignoring case, as IsPPT does.
            return new Dictionary<string, Func<MediaUploadToken, CheckConversionResult, IEnumerable<MediaEntity>>>(StringComparer.OrdinalIgnoreCase)
            {
                { ".ppt", (uploadInfo, finihConversionResult)=>SwfEntitiesForPPT(uploadInfo) },
                { ".pptx", (uploadInfo, finihConversionResult)=>SwfEntitiesForPPT(uploadInfo) },
            };
        }

        /// <summary>
        /// Base64 string to media
        /// </summary>
        public Task<MediaUploadToken> UploadMediaFromBase64(ConversionRequirement conversion, string filename, string content, string format = null)
        {
            // Invalid base64 throws FormatException here, before any token is registered, so a bad
            // payload leaves nothing to poll.
            var data = System.Convert.FromBase64String(content);

            // The temporary file takes the caller's extension. For example, a temporary path
            // ending ".tmp" and the filename "deck.pptx" give a path ending ".pptx". MIME type and
            // Extension are still taken from the original name.
            var tempFilePath = System.IO.Path.ChangeExtension(userStoragePathProvider.GetTemporaryFile().FilePath, System.IO.Path.GetExtension(filename));

            fileManager.WriteFile(tempFilePath, data);

            // Marked temporary so RemoveIfTempFile deletes the written file once the upload or
            // local insert has finished or failed.
            var file = new UploadFileDescriptor(tempFilePath, isTemporaryFile: true, originalFileName: filename);
            return UploadMedia(conversion, file, format);
        }

        /// <summary>
        /// Path to media
        /// </summary>
        public Task<MediaUploadToken> UploadMediaFromPath(ConversionRequirement conversion, string filepath, string format = null)
        {
            // The path doubles as the original name, so the extension and MIME type come from the
            // real file.
            var file = new UploadFileDescriptor(filepath, isTemporaryFile: false, originalFileName: filepath);
            return UploadMedia(conversion, file, format);
        }

        public virtual Task<MediaUploadToken> UploadMedia(ConversionRequirement conversionRequirement, UploadFileDescriptor file, string format)
        {
            // Any format containing "pdf" is dropped, so conversion falls back to the default
            // ConversionParams body. Any other non-empty format, such as "png", becomes
            // "format=png" and replaces that whole body in StartConversion.
            if (format != null && format.Contains("pdf"))
            {
                format = null;
            }

            var uploadInfo = new MediaUploadToken()
            {
                FilePath = file.FilePath,
                Extension = System.IO.Path.GetExtension(file.OriginalFileName),
                IsTemporary = file.IsTemporaryFile,
                ConversionRequirement = conversionRequirement,
                CustomFormatParam = !string.IsNullOrEmpty(format) ? $"format={format}" : null
            };

            // The token is registered before any work starts, so a poll arriving during an
            // unawaited upload can find it.
            uploadInfos.Add(uploadInfo.Token, uploadInfo);

            // An upload is needed when co-editing is on or a conversion is requested. Otherwise
            // the file is only added to the local media store.
            var isUploadNeeded = LorvinoDescriptor.LorvinoState.IsCoeditEnabled ||
                                 conversionRequirement != ConversionRequirement.NONE;

            if (isUploadNeeded)
            {
                // Being offline is refused only when conversion is required. With co-editing and
                // no conversion, the upload is still attempted and any failure lands on the token.
                // The refused token stays registered in the ERROR state, so a poll returns its
                // error.
                if (!connectionHealthChecker.IsOnline && conversionRequirement != ConversionRequirement.NONE)
                {
                    dialogDisplayer
                        .ShowInsertMediaWithConversionOfflineErrorMessage(
                            LorvinoDescriptor.Lid);

                    uploadInfo.Phase = MediaUploadPhase.PREPROCESSING;
                    uploadInfo.State = MediaUploadToken.MediaUploadDataState.ERROR;
                    RemoveIfTempFile(uploadInfo);

                    return uploadInfo.ToTaskResult();
                }

                // Not awaited. AddMediaWithUpload sets PREPROCESSING before its first await, so
                // the returned token is already in that phase or later.
                AddMediaWithUpload(uploadInfo, file).Forget();
            }
            else
            {
                // Runs synchronously, so when UploadMedia returns the token is already UPLOAD_DONE
                // or in the ERROR state.
                AddMediaWithoutUpload(uploadInfo);
            }

            return uploadInfo.ToTaskResult();
        }

        public Task<MediaUploadToken> UploadFromUrl(string url)
        {
            // When offline, the dialog is shown and null is returned with nothing registered.
            if (!connectionHealthChecker.IsOnline)
            {
                dialogDisplayer.ShowInsertMediaWithConversionOfflineErrorMessage(LorvinoDescriptor.Lid);
                return null;
            }

            var uploadInfo = new MediaUploadToken()
            {
                Extension = System.IO.Path.GetExtension(url),
                IsTemporary = false,
                ConversionRequirement = ConversionRequirement.CONVERSION_RESULT_REQUIRED,
            };

            // The token starts at UPLOAD_DONE with the URL as its result, so the first poll goes
            // straight to ConvertMedia without an upload file. FilePath is unset and IsTemporary
            // is false, so no file deletion applies.
            uploadInfo.Phase = MediaUploadPhase.UPLOAD_DONE;
            uploadInfo.Result = new MediaResult
            {
                media_id = GetUniqueMediaId(),
                media_url = url,
                mime = MimeMappings.GetMimeType(url)
            };

            uploadInfos.Add(uploadInfo.Token, uploadInfo);

            return uploadInfo.ToTaskResult();
        }

        private string GetUniqueMediaId()
        {
            // The "N" format gives 32 hex digits with no hyphens. These ids are independent of the
            // token's own Token string.
            return Guid.NewGuid().ToString("N");
        }

        public async Task<MediaUploadStatusResult> GetUploadStatus(string uploadId)
        {
            MediaUploadToken uploadInfo;
            // An unknown or already removed id gives null, not an error result.
            if (!uploadInfos.TryGetValue(uploadId, out uploadInfo)) return null;

            // The error check comes before dispatch, so an errored token never runs a phase
            // handler, even if its Phase was left at CONVERTING or UPLOAD_DONE.
            if (uploadInfo.State == MediaUploadToken.MediaUploadDataState.ERROR)
                return new MediaUploadStatusResult(uploadInfo.Error);

            // The phase is read before the handler runs, because handlers such as UPLOAD_DONE move
            // it on. The reported phase is the one that was handled, not the new one.
            var phase = uploadInfo.Phase;

            var state = await phaseAction[phase](uploadInfo);
            state.phase = phase;

            return new MediaUploadStatusResult(state);
        }

        /// <summary>
        /// Builds the extension list from every allowed group, in image, PDF, PowerPoint, video
        /// order. For example, allowImage and allowPdf give ".jpg; .jpeg; .gif; .png; .bmp; .pdf".
        /// Comparing each flag with true treats anything other than true as not allowed.
        /// </summary>
        private string GetSupportedExtensions(FileInsertDialogFilter allowedTypes)
        {
            List<string> supportedExtensions = new List<string>();

            if (allowedTypes.allowImage == true)
                supportedExtensions.AddRange(ImageExtensions);

            if (allowedTypes.allowPdf == true)
                supportedExtensions.AddRange(PdfExtensions);

            if (allowedTypes.allowPpt == true)
                supportedExtensions.AddRange(PptExtensions);

            if (allowedTypes.allowVideo == true)
                supportedExtensions.AddRange(VideoExtensions);

            return string.Join("; ", supportedExtensions);
        }

        public async Task<CustomFileResult> LaunchFileInsertDialog(FileInsertDialogFilter allowedTypes)
        {
            string filterString;

            // Present only one option for filtering
            if (allowedTypes.allowPpt == true)
                filterString = FilterStringPowerpointFiles;
            else if (allowedTypes.allowVideo == true)
                filterString = FilterStringAllSupportedVideoFiles;
            else
                filterString = FilterStringAllSupportedImages;

            var supportedExtensions = GetSupportedExtensions(allowedTypes);
            // The filter is the translated label, a pipe, then the extension list.
            var fileName = await ShowFileDialogAsync($"{translationManager.GetTranslation(filterString)}| {supportedExtensions}");

            // A null name from the dialog gives a CustomFileResult with both values null.
            // Otherwise the whole file is read into memory.
            if (fileName != null)
            {
                var bytes = fileManager.ReadAllBytes(fileName);
                return new CustomFileResult(fileName, bytes);
            }
            else
            {
                return new CustomFileResult(null, null);
            }
        }


        /// <summary>
        /// Returns URL that can be used during editing. The destination can be later overridden via
        /// <see cref="MediaStore"/>.
        /// <remarks>@PD-4272: changed return Url, from: 'lorvino://local-media' to 'lorvino-local' to prevent loadRes error (due to uppercase letters) on OS X 10.8</remarks>
        /// </summary>
        /// <param name="id"></param>
        /// <param name="extension">E.g. `.png`</param>
        public virtual string GetMediaUrl(string id, string extension)
        {
            // For example, id "abc" and extension ".png" give "//lorvino-local/abc.png".
            return $"//lorvino-local/{id}{extension}";
        }

        /// <summary>
        /// Adding a local media file to the mediastore
        /// </summary>
        /// <remarks>NOTE: used instead of #AddMediaWithUpload if <paramref name="uploadInfo"/> do not need upload to Lorvino's AWS.</remarks>
        public virtual void AddMediaWithoutUpload(MediaUploadToken uploadInfo)
        {
            // Phases are set as steps complete, but callers only see the final state, because this
            // runs synchronously inside UploadMedia.
            try
            {
                uploadInfo.Phase = MediaUploadPhase.PREPROCESSING;
                var mediaUrl = GetMediaUrl(uploadInfo.Token, uploadInfo.Extension);
                var entity = mediaManager.CreateMediaEntity(mediaUrl);
                uploadInfo.Phase = MediaUploadPhase.UPLOAD_FINALIZING;

                // A null return from the store is turned into MEDIA_UPLOAD_RESPONSE_FAILURE via
                // the catch below.
                var result = mediaStore.AddLocalMediaFile(LorvinoDescriptor.Lid,
                    uploadInfo.FilePath, entity);

                if (result == null)
                    throw new MediaUploadException(MediaError.MEDIA_UPLOAD_RESPONSE_FAILURE);

                // The URL comes from the created entity, not from mediaUrl, and the media id is a
                // fresh GUID unrelated to the token.
                uploadInfo.Result = new MediaResult
                {
                    media_id = GetUniqueMediaId(),
                    media_url = entity.Url,
                    mime = MimeMappings.GetMimeType(entity.Url)
                };

                uploadInfo.Phase = MediaUploadPhase.UPLOAD_DONE;
            }
            catch (MediaUploadException ex)
            {
                // A MediaUploadException keeps its own error code. Any other exception is reported
                // as MEDIA_UPLOAD_RESPONSE_FAILURE.
                uploadInfo.SetError(ex.MediaError);
                diagnosticsLoggingHelper.LogException(ex);
            }
            catch (Exception ex)
            {
                uploadInfo.SetError(MediaError.MEDIA_UPLOAD_RESPONSE_FAILURE);
                diagnosticsLoggingHelper.LogException(ex);
            }
            finally
            {
                RemoveIfTempFile(uploadInfo);
            }
        }

        /// <summary>
        /// Upload media to AWS and add it to the media store
        /// </summary>
        /// <remarks>NOTE: used instead of #AddMediaWithoutUpload if <paramref name="uploadInfo"/> need upload to Lorvino's AWS.</remarks>
        public virtual async Task AddMediaWithUpload(MediaUploadToken uploadInfo, UploadFileDescriptor file)
        {
            try
            {
                uploadInfo.Phase = MediaUploadPhase.PREPROCESSING;

                // The upload file is stored on the token because the UPLOAD_DONE handler later
                // passes it to ConvertMedia, which finalises the upload to obtain the conversion
                // start token.
                var uploadFile = await GetEditorMediaUploadFile(uploadInfo, file);
                uploadInfo.UploadFile = uploadFile;
                uploadInfo.Phase = MediaUploadPhase.UPLOADING;

                // A null location (no content in the upload response) is treated as a failed
                // upload.
                string mediaUrl = await UploadMediaFile(uploadInfo, uploadFile);
                if (mediaUrl == null)
                    throw new MediaUploadException(MediaError.MEDIA_UPLOAD_RESPONSE_FAILURE);

                // Without conversion, the upload is finalised now and the server supplies the id,
                // URL and MIME type. With conversion, finalising is left to ConvertMedia, so the
                // result is built locally: a new GUID, the unescaped location (for example
                // "a%20b.png" becomes "a b.png") and a MIME type from the location.
                if (uploadInfo.ConversionRequirement == ConversionRequirement.NONE)
                {
                    var result = await FinalizeMediaWithoutConversion(uploadInfo.UploadFile);

                    uploadInfo.Result = new MediaResult
                    {
                        media_id = result.MediaId,
                        media_url = result.MediaUrl,
                        mime = result.MimeType
                    };
                }
                else
                {
                    uploadInfo.Result = new MediaResult
                    {
                        media_id = GetUniqueMediaId(),
                        media_url = Uri.UnescapeDataString(mediaUrl),
                        mime = MimeMappings.GetMimeType(mediaUrl)
                    };
                }

                // UPLOAD_DONE is set only after Result is filled, so the UPLOAD_DONE handler can
                // rely on it.
                uploadInfo.Phase = MediaUploadPhase.UPLOAD_DONE;
            }
            catch (MediaUploadException ex)
            {
                uploadInfo.SetError(ex.MediaError);
                diagnosticsLoggingHelper.LogException(ex);
            }
            catch (Exception ex)
            {
                uploadInfo.SetError(MediaError.MEDIA_UPLOAD_RESPONSE_FAILURE);
                diagnosticsLoggingHelper.LogException(ex);
            }
            finally
            {
                // On a temporary file this runs after finalising, so the store was given the path
                // before deletion.
                RemoveIfTempFile(uploadInfo);
            }
        }

        /// <summary>
        /// Conversion entry point from either the temp file or a direct URL
        /// </summary>
        public virtual async Task ConvertMedia(MediaUploadToken uploadInfo, string mediaUrl, EditorMediaUploadFile uploadFile = null)
        {
            // This is set before the first await, so the poll that triggered it cannot start a
            // second conversion.
            uploadInfo.Phase = MediaUploadPhase.CONVERTING;

            MediaConversionToken startConversionToken;

            // Callers do not await this, so a failure is kept on the token for the next poll.
            try
            {
                // An uploaded file is finalised to get the start token from the upload service. A
                // direct URL has no upload, so a start token is requested from the conversion
                // service.
                if (uploadFile == null)
                {
                    startConversionToken = await GetStartConversionToken(uploadInfo);
                }
                else
                {
                    startConversionToken = await FinalizeMediaWithConversion(uploadFile);
                }

                // ConversionProgressToken stays null until this completes, and OnConvertingPhase
                // does not check the job before then.
                uploadInfo.ConversionProgressToken = await StartConversion(uploadInfo, mediaUrl, startConversionToken);
            }
            catch (Exception ex)
            {
                uploadInfo.SetError((ex as MediaUploadException)?.MediaError ?? MediaError.CONVERSION_JOB_FAILED);
                diagnosticsLoggingHelper.LogException(ex);
            }
        }

        public virtual async Task<MediaConversionToken> GetStartConversionToken(MediaUploadToken uploadInfo)
        {
            var conversionToken = await conversionService.GetStartConversionTokenAsync();
            // A null token sets TOKEN_RESPONSE_FAILURE on the upload token and is still returned
            // to the caller.
            if (conversionToken == null)
            {
                uploadInfo.SetError(MediaError.TOKEN_RESPONSE_FAILURE);
            }

            return conversionToken;
        }

        public virtual async Task<MediaConversionToken> StartConversion(MediaUploadToken uploadInfo, string mediaUrl,
            MediaConversionToken startConversionToken)
        {
            byte[] conversionData =
                uploadInfo.CustomFormatParam != null
                    ? uploadInfo.CustomFormatParam.ToByteArray()
                    : string.Format(ConversionParams, System.Web.HttpUtility.UrlEncode(mediaUrl)).ToByteArray();

            var conversionResult = await conversionService.StartConversionAsync(startConversionToken, conversionData);
            // Missing content marks the token as failed, so the next poll reports the error before
            // any conversion check.
            if (conversionResult.Content == null)
            {
                uploadInfo.SetError(MediaError.TOKEN_RESPONSE_FAILURE);
            }

            return conversionResult.Content?.ConversionStatusToken;
        }

        public virtual bool IsPPT(string extension)
        {
            // Lower-casing lets ".PPTX" match. Returns false for "" or any other extension.
            return PptExtensions.Contains(extension.ToLower());
        }

        /// <summary>
        /// There are three outcomes. FINISHED gives success with the finish token and parameters.
        /// FAILED gives a failure result with no token. Any other status gives null, which
        /// OnConvertingPhase reads as "still running".
        /// </summary>
        public virtual async Task<CheckConversionResult> CheckConversion(MediaUploadToken uploadInfo)
        {
            string finishParams = null;

            var conversionResult = await conversionService.CheckConversionAsync(uploadInfo.ConversionProgressToken, CancellationToken.None);
            if (conversionResult.Content.Status == MediaConversionStatus.FINISHED)
            {
                var finishConversionToken = conversionResult.Content.ConversionFinishedToken;
                var result = conversionResult.Content.Results;
                // Results are recorded only on the first finished check, while Conversion is still
                // null. The compact JSON is URL-encoded into results=.
                if (result != null && uploadInfo.Conversion == null)
                {
                    uploadInfo.Conversion = result;
                    result.Sort();

                    var resultString = result.ToString(formatting: Newtonsoft.Json.Formatting.None);

                    finishParams = string.Format(FinishParams, System.Web.HttpUtility.UrlEncode(resultString));
                }

                // When Conversion was already set by an earlier check, the parameters fall back to
                // string.Format(FinishParams, ""), which is "results=&editorversion=2".
                return new CheckConversionResult(jobSucceeded: true,
                    token: finishConversionToken,
                    parameters: finishParams ?? string.Format(FinishParams, ""));
            }

            if (conversionResult.Content.Status == MediaConversionStatus.FAILED)
            {
                return new CheckConversionResult(false, null, null);
            }

            return null;
        }

        /// <summary>
        /// Process the final conversion response
        /// </summary>
        public virtual async Task FinalizeConversionProcess(MediaUploadToken uploadInfo,
            CheckConversionResult checkConversionResult)
        {
            // Several polls can see a finished job before the phase changes. This flag lets only
            // the first one finish and download.
            if (uploadInfo.IsFinalizeConversionRunning)
                return;

            // The flag is never cleared. If finishing or downloading throws, the token gets the
            // error, which the next poll reports, since callers do not await this.
            uploadInfo.IsFinalizeConversionRunning = true;

            try
            {
                // Finishing, then downloading, must both succeed before CONVERSION_DONE is set.
                // Until then, polls stay in CONVERTING.
                var insertedEntities = await FinishDefaultConversion(
                    uploadInfo, checkConversionResult);

                //After finalizing the conversion, download the converted media files:
                await DownloadConvertedMedia(insertedEntities);

                uploadInfo.Phase = MediaUploadPhase.CONVERSION_DONE;
            }
            catch (Exception ex)
            {
                uploadInfo.SetError((ex as MediaUploadException)?.MediaError ?? MediaError.CONVERSION_JOB_FAILED);
                diagnosticsLoggingHelper.LogException(ex);
            }
        }

        public virtual async Task<IEnumerable<MediaEntity>> FinishDefaultConversion(MediaUploadToken uploadInfo, CheckConversionResult finishConversionResult)
        {
            var insertedEntities = new List<MediaEntity>();
            // The parameters built by CheckConversion are parsed back from query-string form,
            // which decodes the values. For example, "results=%5b%5d&editorversion=2" gives the
            // keys results and editorversion.
            var paramsRequest = System.Web.HttpUtility.ParseQueryString(finishConversionResult.Params).ToDictionary();
            var finishconversionResult =
                await conversionService.FinishConversionAsync(finishConversionResult.Token, paramsRequest);
            if (!finishconversionResult.IsValidResult())
                throw new MediaUploadException(MediaError.TOKEN_RESPONSE_FAILURE);

            // For PowerPoint, Conversion keeps the raw results, because SwfEntitiesForPPT reads
            // "slides" and "pdf" from the first element. Other types get the finished media
            // entries instead.
            if (!IsPPT(uploadInfo.Extension))
            {
                uploadInfo.Conversion = JToken.Parse(serializationHelper.Serialize(finishconversionResult.Content.MediaEntries));
            }

            foreach (var entry in finishconversionResult.Content.MediaEntries)
            {
                // Entries whose URL yields no entity are skipped, and the rest are marked
                // Converted before download.
                var entity = mediaManager.CreateMediaEntity(entry.MediaUrl);
                if (entity != null)
                {
                    entity.MediaState = MediaState.Converted;
                    insertedEntities.Add(entity);
                }
            }

            Func<MediaUploadToken, CheckConversionResult, IEnumerable<MediaEntity>> customMediaInsertHandling = null;
            // The lookup ignores case, so ".PPTX" uploads also get their per-slide entities.
            if (customMediaInsertHandler.TryGetValue(uploadInfo.Extension, out customMediaInsertHandling))
            {
                insertedEntities.AddRange(customMediaInsertHandling(uploadInfo, finishConversionResult));
            }


            return insertedEntities;
        }

        /// <summary>
        /// Produces one SWF entity per slide, using page numbers from 1 up to the slide count. For
        /// example, three slides give pages 1, 2 and 3, all derived from the same PDF URL.
        /// </summary>
        public virtual IEnumerable<MediaEntity> SwfEntitiesForPPT(MediaUploadToken uploadInfo)
        {
            var entities = new List<MediaEntity>();

            var result = uploadInfo.Conversion;

            var slidesArray = result[0].Value<JArray>("slides");
            var pdfUrl = result[0].Value<string>("pdf");

            for (int i = 1; i <= slidesArray.Count; i++)
            {
                var pdfEntity = mediaManager.CreateMediaEntity(pdfUrl);
                var swfUrl = this.pdfToSwfMediaHelper.GetSwfUrlFromPdfMediaAssetOnlineUrl(pdfEntity, pageNumber: i);

                var swfEntity = mediaManager.CreateMediaEntity(swfUrl);
                if (swfEntity != null)
                {
                    swfEntity.MediaState = MediaState.Converted;
                    entities.Add(swfEntity);
                }
            }

            return entities;
        }

        public virtual async Task<MediaConversionToken> FinalizeMediaWithConversion(EditorMediaUploadFile uploadFile)
        {
            // An invalid response throws, and ConvertMedia turns the error code into the token's
            // error.
            var conversionResult = await mediaUploaderService.FinalizeUploadAsync<MediaUploadResultWithConversionToken>(uploadFile, uploadFile.UploadToken);
            if (!conversionResult.IsValidResult())
                throw new MediaUploadException(MediaError.TOKEN_RESPONSE_FAILURE);

            return conversionResult.Content.ConversionToken;
        }

        public virtual async Task<MediaUploadResult> FinalizeMediaWithoutConversion(EditorMediaUploadFile uploadFile)
        {
            var uploadResult = await mediaUploaderService.FinalizeUploadAsync<MediaUploadResult>(uploadFile, uploadFile.UploadToken);
            if (!uploadResult.IsValidResult())
                throw new MediaUploadException(MediaError.TOKEN_RESPONSE_FAILURE);

            /* Workaround due to missing attributes in the finalizeUpload API response payload (they are actualy there in editor). */
            var mediaEntity = mediaManager.CreateMediaEntity(uploadResult.Content.MediaUrl);
            // With no entity for the returned URL, nothing is registered locally, but the server
            // result is still returned and used for the token.
            if (mediaEntity != null)
            {
                // Registers the server URL against the local file path. This runs before
                // AddMediaWithUpload deletes a temporary file.
                mediaStore.AddLocalMediaFile(LorvinoDescriptor.Lid, uploadFile.Path, mediaEntity);
            }

            return uploadResult.Content;
        }

        public virtual async Task DownloadConvertedMedia(IEnumerable<MediaEntity> insertedEntities)
        {
            // Downloads run one at a time. The first failure is logged and throws, so the
            // remaining entities are not fetched and the token ends with CONVERSION_JOB_FAILED.
            foreach (var insertedEntity in insertedEntities)
            {
                var downloadResult = await this.mediaManager.DownloadMediaAsync(LorvinoDescriptor.Lid, insertedEntity);
                if (!downloadResult.Succeeded())
                {
                    structuredLogging.CreateLogEntry(
                        ActionLogFieldValues.MediaEntityConversionFailed,
                        ObjectLogFieldValues.Media,
                        TriggerLogFieldValues.User)
                        .AddField("url", insertedEntity.UnifiedUrl)
                        .AddField(key: "media_download_result", value: downloadResult)
                        .WithLorvinoIds(LorvinoDescriptor)
                        .LogError();

                    throw new MediaUploadException(MediaError.CONVERSION_JOB_FAILED);
                }
            }
        }

        public virtual async Task<EditorMediaUploadFile> GetEditorMediaUploadFile(MediaUploadToken token, UploadFileDescriptor file)
        {
            // IsConversionNeeded is set to true for every upload, including those with
            // ConversionRequirement.NONE.
            var uploadFile = new EditorMediaUploadFile(token.ToString())
            {
                Path = file.FilePath,
                Name = file.OriginalFileName,
                Size = fileManager.GetFileSize(file.FilePath),
                MimeType = MimeMappings.GetMimeType(file.OriginalFileName),
                IsConversionNeeded = true,
            };

            // The provisional URL is the local form built from the file's Id and the original
            // extension.
            uploadFile.MediaUrl = GetMediaUrl(uploadFile.Id, System.IO.Path.GetExtension(file.OriginalFileName));
            var uploadInfoToken = await mediaUploaderService.InitializeUploadAsync(uploadFile);

            // An initialisation response without content gives null instead of throwing.
            if (uploadInfoToken.Content == null)
                return null;

            uploadFile.UploadToken = uploadInfoToken.Content;
            return uploadFile;
        }

        public virtual async Task<string> UploadMediaFile(MediaUploadToken uploadInfo,
            EditorMediaUploadFile uploadFile)
        {
            // Each progress report is stored under the token string, and the UPLOADING handler
            // reads the latest one back on the next poll.
            IObserver<UploadProgress> progressObserver = Observer.Create<UploadProgress>(
                    (progress) =>
                    {
                        mediaUploadProgressStore.SetProgress(uploadInfo.Token, progress);
                    }
                );

            // An uncancellable token is passed, so the upload runs to completion or failure.
            var uploadResult = await mediaUploaderService.UploadAsync(uploadFile, uploadFile.UploadToken, default(CancellationToken), progressObserver);

            return uploadResult.Content?.Location;
        }

        public virtual string GetFileNameFromUrl(string url)
        {
            return System.Web.HttpUtility.UrlDecode(url).Split('/').Last();
        }

        public virtual void RemoveIfTempFile(MediaUploadToken uploadInfo)
        {
            // Runs in the finally blocks and on the offline refusal, so a temporary file is
            // deleted on both success and failure. By then any cloud upload of it has completed.
            if (uploadInfo.IsTemporary)
                fileManager.DeleteFile(uploadInfo.FilePath);
        }

        /// <summary>
        /// Outcome of one job check. Token and Params are only set on success; a failed job carries
        /// nulls.
        /// </summary>
        public class CheckConversionResult
        {
            public CheckConversionResult(bool jobSucceeded, MediaConversionToken token, string parameters)
            {
                this.Token = token;
                this.Params = parameters;
                this.JobSucceeded = jobSucceeded;
            }

            public MediaConversionToken Token { get; }
            public string Params { get; }
            public bool JobSucceeded { get; }
        }
    }
}
