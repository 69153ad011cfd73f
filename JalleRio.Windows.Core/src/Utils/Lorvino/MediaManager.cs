using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Utils;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Names media by the hash of its unified URL and fetches it into the presentation's media
    /// library.
    /// </summary>
    public abstract class MediaManager : IMediaManager
    {
        public const string OfflineFailureReason = "offline";

        private readonly IMediaStore mediaStore;
        private readonly IHashProvider hashProvider;
        private readonly IBinaryDownloaderService binaryDownloaderService;
        private readonly IConnectionHealthChecker connectionHealthChecker;

        protected MediaManager(
            IMediaStore mediaStore,
            IHashProvider hashProvider,
            IBinaryDownloaderService binaryDownloaderService,
            IConnectionHealthChecker connectionHealthChecker)
        {
            this.mediaStore = mediaStore;
            this.hashProvider = hashProvider;
            this.binaryDownloaderService = binaryDownloaderService;
            this.connectionHealthChecker = connectionHealthChecker;
        }

        public abstract bool IsLocalUrl(string url);

        /// <summary>
        /// The form of the URL that is the same for every copy of one media file; null when the
        /// URL cannot be used.
        /// </summary>
        public abstract string CreateUnifiedMediaUrl(string url);

        /// <summary>
        /// Null for a URL that has no unified form. The file name keeps the URL's extension.
        /// </summary>
        public virtual MediaEntity CreateMediaEntity(string url)
        {
            var unifiedUrl = CreateUnifiedMediaUrl(url);
            if (unifiedUrl == null)
            {
                return null;
            }

            return new MediaEntity
            {
                Url = url,
                UnifiedUrl = unifiedUrl,
                FileName = hashProvider.ComputeHash(unifiedUrl) + GetExtension(unifiedUrl)
            };
        }

        public virtual string GetMediaFilePath(Lid lid, MediaEntity mediaEntity)
        {
            return Path.Combine(mediaStore.GetMediaLibraryPath(lid), mediaEntity.FileName);
        }

        /// <summary>
        /// Local media is never downloaded; offline the download fails without being tried.
        /// </summary>
        public virtual Task<MediaDownloadResult> DownloadMediaAsync(Lid lid, MediaEntity mediaEntity)
        {
            if (IsLocalUrl(mediaEntity.Url))
            {
                return Task.FromResult(new MediaDownloadResult(HttpStatusCode.NotModified));
            }

            if (!connectionHealthChecker.IsOnline)
            {
                return Task.FromResult(new MediaDownloadResult(OfflineFailureReason));
            }

            return binaryDownloaderService.DownloadMediaAsync(
                new DownloadArgs(mediaEntity.Url, GetMediaFilePath(lid, mediaEntity)) { UseTemporaryFile = true });
        }

        public virtual Task<MediaDownloadResult> DownloadMediaIfNotExistingAsync(Lid lid, MediaEntity mediaEntity)
        {
            return File.Exists(GetMediaFilePath(lid, mediaEntity))
                ? Task.FromResult(new MediaDownloadResult(HttpStatusCode.NotModified))
                : DownloadMediaAsync(lid, mediaEntity);
        }

        private static string GetExtension(string url)
        {
            try
            {
                return Path.GetExtension(new Uri(url).AbsolutePath);
            }
            catch (Exception e) when (e is UriFormatException || e is ArgumentException)
            {
                return string.Empty;
            }
        }
    }
}
