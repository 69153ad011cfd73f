/*
 * Adapts the app's binary download service to the update library's file downloader interface, so
 * update files are fetched through that service. Every download uses the one cancellation token
 * given at construction.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Utils;
using Squirrel;

namespace Lorvino.Pitch.Utils.Update
{
    public class SquirrelFileDownloader : IFileDownloader
    {
        private readonly IBinaryDownloaderService binaryDownloader;
        private readonly CancellationToken cancellationToken;

        public SquirrelFileDownloader(IBinaryDownloaderService binaryDownloader, CancellationToken cancellationToken)
        {
            this.binaryDownloader = binaryDownloader;
            this.cancellationToken = cancellationToken;
        }

        public async Task DownloadFile(string url, string targetFile, Action<int> progress)
        {
            // Progress values are truncated to whole numbers, e.g. 42.9 is reported as 42.
            var result = await binaryDownloader.DownloadMediaAsync(url, targetFile, cancellationToken, downloadProgress => progress((int)downloadProgress.ProgressValue), false);

            // A failed result becomes an exception, so the update library treats the download as
            // failed.
            if (!result.Succeeded())
            {
                throw new System.Exception($"Couldn't download {url}");
            }
        }

        public async Task<byte[]> DownloadUrl(string url)
        {
            var data = await binaryDownloader.DownloadBytesAsync(url, cancellationToken);

            // Null or empty data becomes an exception instead of being returned.
            if (data.IsNullOrEmpty())
            {
                throw new System.Exception($"Couldn't download {url} - returned null or empty bytes");
            }
            
            return data;
        }
    }
}
