// Small working replacement for Squirrel.Windows' IUpdateManager (Squirrel is not served here): check, download and apply updates, and manage shortcuts.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using NuGet;

namespace Squirrel
{
    public interface IUpdateManager : IDisposable
    {
        Task<UpdateInfo> CheckForUpdate(bool ignoreDeltaUpdates = false, Action<int> progress = null);

        Task DownloadReleases(IEnumerable<ReleaseEntry> releasesToDownload, Action<int> progress = null);

        /// <summary>Installs the releases and returns the folder of the version now current.</summary>
        Task<string> ApplyReleases(UpdateInfo updateInfo, Action<int> progress = null);

        /// <summary>The version of the app-x.y.z folder the executable runs from; null when it is not an installed app.</summary>
        SemanticVersion CurrentlyInstalledVersion(string executable = null);

        void CreateShortcutsForExecutable(string exeName, ShortcutLocation locations, bool updateOnly, string programArguments = null, string icon = null);

        void RemoveShortcutsForExecutable(string exeName, ShortcutLocation locations);
    }
}
