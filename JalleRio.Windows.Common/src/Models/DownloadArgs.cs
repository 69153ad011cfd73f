using System;
using System.Threading;
using JalleRio.Windows.Common.Services.Models;

namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// One file download for the binary downloader service.
    /// </summary>
    public class DownloadArgs
    {
        public DownloadArgs(string url, string downloadFilePath)
        {
            Url = url;
            DownloadFilePath = downloadFilePath;
        }

        public string Url { get; }

        public string DownloadFilePath { get; }

        public CancellationToken CancellationToken { get; set; }

        /// <summary>
        /// Download into a temporary file and move it to DownloadFilePath only when complete, so a
        /// broken download never leaves a partial file at the target.
        /// </summary>
        public bool UseTemporaryFile { get; set; }

        /// <summary>
        /// Compare an existing target file with the server's ETag and download only when it
        /// differs.
        /// </summary>
        public bool CheckS3ETag { get; set; }

        /// <summary>
        /// Receives the progress of the download in percent.
        /// </summary>
        public Action<UploadProgress> ProgressHandler { get; set; }
    }
}
