using System;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Logging.Utils;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// Downloads files and data over HTTP.
    /// </summary>
    public interface IBinaryDownloaderService
    {
        Task<MediaDownloadResult> DownloadMediaAsync(DownloadArgs downloadArgs);

        /// <param name="checkS3ETag">See DownloadArgs.CheckS3ETag.</param>
        Task<MediaDownloadResult> DownloadMediaAsync(string url, string downloadFilePath, CancellationToken cancellationToken, Action<UploadProgress> progressHandler, bool checkS3ETag);

        /// <summary>
        /// Null when the download failed.
        /// </summary>
        Task<byte[]> DownloadBytesAsync(string url, CancellationToken cancellationToken);
    }
}
