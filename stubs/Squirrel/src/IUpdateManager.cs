// Small working replacement for Squirrel.Windows' IUpdateManager (Squirrel is not served here): check, download and apply updates, and manage shortcuts.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Squirrel
{
    public interface IUpdateManager : IDisposable
    {
        Task<UpdateInfo> CheckForUpdate(bool ignoreDeltaUpdates = false);

        Task DownloadReleases(IEnumerable<ReleaseEntry> releasesToDownload, Action<int> progress = null);

        /// <summary>
        /// Installs the releases and returns the folder of the version now current.
        /// </summary>
        Task<string> ApplyReleases(UpdateInfo updateInfo, Action<int> progress = null);

        void CreateShortcutsForExecutable(string exeName, ShortcutLocation locations, bool updateOnly);

        void RemoveShortcutsForExecutable(string exeName, ShortcutLocation locations);
    }
}
