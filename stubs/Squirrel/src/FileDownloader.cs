// Small working replacement for Squirrel.Windows' FileDownloader (Squirrel is not served here): the default downloader, over WebClient.
using System;
using System.Net;
using System.Threading.Tasks;

namespace Squirrel
{
    public class FileDownloader : IFileDownloader
    {
        public async Task DownloadFile(string url, string targetFile, Action<int> progress)
        {
            using (var client = new WebClient())
            {
                client.DownloadProgressChanged += (sender, e) => progress?.Invoke(e.ProgressPercentage);
                await client.DownloadFileTaskAsync(url, targetFile).ConfigureAwait(false);
            }
        }

        public async Task<byte[]> DownloadUrl(string url)
        {
            using (var client = new WebClient())
            {
                return await client.DownloadDataTaskAsync(url).ConfigureAwait(false);
            }
        }
    }
}
