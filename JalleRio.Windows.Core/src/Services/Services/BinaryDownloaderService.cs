using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Logging.Utils;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Services.Fluent;

namespace JalleRio.Windows.Services.Services
{
    /// <summary>
    /// Downloads files without authentication (media, template assets, fonts, updates); the
    /// addresses are moved onto the backend's base URL by the request factory.
    /// </summary>
    public class BinaryDownloaderService : IBinaryDownloaderService
    {
        private readonly IFluentRequestFactory requestFactory;

        public BinaryDownloaderService(IFluentRequestFactory requestFactory)
        {
            this.requestFactory = requestFactory;
        }

        public Task<MediaDownloadResult> DownloadMediaAsync(string url, string downloadFilePath, CancellationToken cancellationToken,
            Action<UploadProgress> progressHandler, bool checkS3ETag)
        {
            return DownloadMediaAsync(new DownloadArgs(url, downloadFilePath)
            {
                CancellationToken = cancellationToken,
                ProgressHandler = progressHandler,
                CheckS3ETag = checkS3ETag
            });
        }

        public async Task<MediaDownloadResult> DownloadMediaAsync(DownloadArgs downloadArgs)
        {
            var request = requestFactory.Create(HttpMethod.Get, downloadArgs.Url);
            if (downloadArgs.CheckS3ETag && File.Exists(downloadArgs.DownloadFilePath))
            {
                request.WithHeader("If-None-Match", ComputeETag(downloadArgs.DownloadFilePath));
            }

            var targetPath = downloadArgs.UseTemporaryFile ? downloadArgs.DownloadFilePath + ".download" : downloadArgs.DownloadFilePath;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(targetPath)));
                FluentResponse response;
                using (var target = new MemoryStream())
                {
                    response = await request.SendAsync(target, percent => downloadArgs.ProgressHandler?.Invoke(new UploadProgress(percent)),
                        downloadArgs.CancellationToken);
                    if (!response.IsSuccess)
                    {
                        return new MediaDownloadResult(response.StatusCode);
                    }

                    File.WriteAllBytes(targetPath, target.ToArray());
                }

                if (downloadArgs.UseTemporaryFile)
                {
                    File.Delete(downloadArgs.DownloadFilePath);
                    File.Move(targetPath, downloadArgs.DownloadFilePath);
                }

                return new MediaDownloadResult(response.StatusCode);
            }
            catch (OperationCanceledException)
            {
                return new MediaDownloadResult("canceled");
            }
            catch (HttpRequestException)
            {
                return new MediaDownloadResult("network_error");
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return new MediaDownloadResult("io_error");
            }
        }

        public async Task<byte[]> DownloadBytesAsync(string url, CancellationToken cancellationToken)
        {
            var response = await requestFactory.Create(HttpMethod.Get, url).TrySendAsync(cancellationToken);
            return response?.IsSuccess == true ? response.Body : null;
        }

        /// <summary>
        /// An S3 ETag: the quoted MD5 of the file (single-part upload).
        /// </summary>
        private static string ComputeETag(string path)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(path))
            {
                return "\"" + BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant() + "\"";
            }
        }
    }
}
