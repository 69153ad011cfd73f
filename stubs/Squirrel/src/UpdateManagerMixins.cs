// Small working replacement for Squirrel.Windows' UpdateManagerMixins (Squirrel is not served here): the one-call update and the shortcuts of the running exe.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Squirrel
{
    public static class UpdateManagerMixins
    {
        /// <summary>Checks, downloads and applies; returns the newest release applied, or null when up to date.</summary>
        public static async Task<ReleaseEntry> UpdateApp(this IUpdateManager updateManager, Action<int> progress = null)
        {
            progress = progress ?? (_ => { });
            var updateInfo = await updateManager.CheckForUpdate(false, x => progress(x / 3)).ConfigureAwait(false);
            await updateManager.DownloadReleases(updateInfo.ReleasesToApply, x => progress(x / 3 + 33)).ConfigureAwait(false);
            await updateManager.ApplyReleases(updateInfo, x => progress(x / 3 + 66)).ConfigureAwait(false);
            return updateInfo.ReleasesToApply.OrderBy(x => x.Version).LastOrDefault();
        }

        /// <summary>Desktop and start-menu shortcuts to the running exe; outside an install they are only updated, never added.</summary>
        public static void CreateShortcutForThisExe(this IUpdateManager updateManager)
        {
            updateManager.CreateShortcutsForExecutable(ThisExeName(), ShortcutLocation.Desktop | ShortcutLocation.StartMenu,
                !Environment.CommandLine.Contains("squirrel-install"));
        }

        public static void RemoveShortcutForThisExe(this IUpdateManager updateManager)
        {
            updateManager.RemoveShortcutsForExecutable(ThisExeName(), ShortcutLocation.Desktop | ShortcutLocation.StartMenu);
        }

        internal static string ThisExeName() => Path.GetFileName((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location);
    }
}
