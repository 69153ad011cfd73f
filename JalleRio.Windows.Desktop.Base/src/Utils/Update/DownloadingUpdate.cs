/*
 * The download phase's event: AutoUpdateManager's ToProgress reports it as download progress, and
 * the first in a run as the download's start.
 */
namespace JalleRio.Windows.Desktop.Utils.Update
{
    public class DownloadingUpdate : ApplicationUpdateEvent
    {
        public DownloadingUpdate(long downloadSizeInMB, double progressValue) : base(progressValue)
        {
            DownloadSizeInMB = downloadSizeInMB;
        }

        /// <summary>
        /// Size of everything being downloaded.
        /// </summary>
        public long DownloadSizeInMB { get; }
    }
}
