using System;
using System.Threading;
using JalleRio.Windows.Desktop.Utils.Update;

namespace JalleRio.Windows.Desktop.Interfaces
{
    /// <summary>
    /// An update that was found and can now be fetched.
    /// </summary>
    public interface IUpdateDownloader<out T> where T : UpdateInfo
    {
        T UpdateInfo { get; }

        /// <summary>
        /// Downloads and installs the update; the stream reports both phases and completes when
        /// the update is installed.
        /// </summary>
        IObservable<ApplicationUpdateEvent> DownloadAndInstallUpdateAsync(CancellationToken cancellationToken);
    }
}
