using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Desktop.Utils.Update;

namespace JalleRio.Windows.Desktop.Interfaces
{
    /// <summary>
    /// Finds, downloads and installs updates of the program.
    /// </summary>
    public interface IApplicationUpdater<T> where T : UpdateInfo
    {
        /// <summary>
        /// The release notes of the newest version, as HTML.
        /// </summary>
        string ReadOrGetCachedReleaseNotesHtml();

        /// <summary>
        /// Null when there is no update.
        /// </summary>
        /// <param name="startedFrom">Where the user asked for it; null for a background check.</param>
        Task<IUpdateDownloader<T>> CheckUpdateAvailabilityAsync(UpdateStartedFrom? startedFrom, CancellationToken cancellationToken);

        /// <summary>
        /// Installs an update that has been downloaded (a program's updater may hide this with one
        /// that reports progress).
        /// </summary>
        Task InstallUpdateAsync(T updateInfo, CancellationToken cancellationToken);
    }
}
