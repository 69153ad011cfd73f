using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Pdom;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces.Font;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Sync;
using JalleRio.Windows.Core.Models.Sync.Exceptions;

namespace JalleRio.Windows.Core.Utils.Sync
{
    /// <summary>
    /// Steps the sync commands share: running a step (an optional step may fail without failing the
    /// sync) and fetching the media and fonts a presentation uses.
    /// </summary>
    public class LorvinoSyncUtility : ILorvinoSyncUtility
    {
        /// <summary>
        /// Share of the resource progress taken by the required media; the rest is optional media
        /// and fonts.
        /// </summary>
        private const double RequiredMediaProgressShare = 0.8;

        private readonly IMediaManager mediaManager;
        private readonly IFontUpdater fontUpdater;
        private readonly IDiagnosticsLoggingHelper diagnosticsLoggingHelper;

        public LorvinoSyncUtility(
            IMediaManager mediaManager,
            IFontUpdater fontUpdater,
            IMediaStore mediaStore,
            IFileManager fileManager,
            IDiagnosticsLoggingHelper diagnosticsLoggingHelper,
            IThumbnailImageCache thumbnailImageCache,
            ICompressionLibrary compressionLibrary,
            ILorvinoXmlService lorvinoXmlService)
        {
            this.mediaManager = mediaManager;
            this.fontUpdater = fontUpdater;
            this.diagnosticsLoggingHelper = diagnosticsLoggingHelper;
        }

        /// <summary>
        /// Runs one step unless the command was cancelled. An optional step's failure (other than a
        /// cancellation) is logged and the sync goes on.
        /// </summary>
        public async Task RunStepAsync(ISyncCommand command, Func<Task> step, bool isOptional = false)
        {
            TokenOf(command).ThrowIfCancellationRequested();
            if (!isOptional)
            {
                await step();
                return;
            }

            try
            {
                await step();
            }
            catch (Exception e) when (!(e is OperationCanceledException))
            {
                diagnosticsLoggingHelper.LogException(e);
            }
        }

        /// <summary>
        /// Downloads the media missing locally, reporting the done share (0-1). A media that cannot
        /// be downloaded fails the sync.
        /// </summary>
        public async Task DownloadAllMediaAsync(ISyncCommand command, IEnumerable<MediaEntity> mediaEntities, Action<double> progress)
        {
            var entities = mediaEntities?.ToList() ?? new List<MediaEntity>();
            for (var i = 0; i < entities.Count; i++)
            {
                TokenOf(command).ThrowIfCancellationRequested();
                var result = await mediaManager.DownloadMediaIfNotExistingAsync(command.LorvinoDescriptor.Lid, entities[i]);
                if (result == null || !result.Succeeded())
                {
                    throw CreateFailure(command);
                }

                progress?.Invoke((i + 1) / (double)entities.Count);
            }

            if (entities.Count == 0)
            {
                progress?.Invoke(1);
            }
        }

        /// <summary>
        /// Fetches what the presentation needs locally: its media (required), the optional media
        /// (e.g. video thumbnails; failures are only logged) and its fonts (failures only logged).
        /// </summary>
        public async Task DownloadLorvinoResourcesAsync(ISyncCommand command, PdomObject pdomObject, Action<double> progress)
        {
            var assetsWithOnlineUrl = pdomObject.MediaAssets
                .Where(asset => asset?.OnlineAssetUrl != null && asset.Kind != MediaAssetKind.ExternalAsset && asset.Kind != MediaAssetKind.Unknown)
                .ToList();
            var requiredMedia = assetsWithOnlineUrl
                .Select(asset => asset.OnlineAssetUrl)
                .Distinct()
                .Select(mediaManager.CreateMediaEntity)
                .ToList();

            await DownloadAllMediaAsync(command, requiredMedia, ratio => progress?.Invoke(ratio * RequiredMediaProgressShare));

            foreach (var url in GetOptionalMediaUrls(assetsWithOnlineUrl))
            {
                TokenOf(command).ThrowIfCancellationRequested();
                var result = await mediaManager.DownloadMediaIfNotExistingAsync(command.LorvinoDescriptor.Lid, mediaManager.CreateMediaEntity(url));
                if (result == null || !result.Succeeded())
                {
                    diagnosticsLoggingHelper.LogException(new InvalidOperationException($"Optional media could not be downloaded: {url} ({result})"));
                }
            }

            if (pdomObject.FontFileNames.Length > 0)
            {
                var fontUpdateResult = await fontUpdater.DownloadMissingFontsAsync(pdomObject.FontFileNames, TokenOf(command));
                if (!fontUpdateResult.IsSucceeded)
                {
                    var missing = fontUpdateResult.MissingFontNames.Except(fontUpdateResult.DownloadedFontNames);
                    diagnosticsLoggingHelper.LogException(new InvalidOperationException("Fonts could not be downloaded: " + string.Join(", ", missing)));
                }
            }

            progress?.Invoke(1);
        }

        /// <summary>
        /// Media a presentation can be shown without: the thumbnails of its videos.
        /// </summary>
        public virtual IEnumerable<string> GetOptionalMediaUrls(IEnumerable<MediaAsset> mediaAssetsWithOnlineUrl)
        {
            return mediaAssetsWithOnlineUrl
                .OfType<VideoMediaAsset>()
                .Select(video => video.OnlineThumbnailUrl)
                .Where(url => !string.IsNullOrEmpty(url))
                .Distinct();
        }

        private static Exception CreateFailure(ISyncCommand command)
        {
            return TokenOf(command).IsCancellationRequested
                ? (Exception)new OperationCanceledException(TokenOf(command))
                : new SyncProcessException(SyncResult.Failed);
        }

        /// <summary>
        /// The token the command runs with; commands not built on <see cref="SyncCommand"/> are
        /// not cancellable.
        /// </summary>
        private static CancellationToken TokenOf(ISyncCommand command)
        {
            return (command as SyncCommand)?.CancellationToken ?? CancellationToken.None;
        }
    }
}
