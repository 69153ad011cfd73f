// Small working replacement for Squirrel.Windows' UpdateManagerMixins (Squirrel is not served here): the shortcuts of the running exe.
using System;
using System.IO;
using System.Reflection;

namespace Squirrel
{
    public static class UpdateManagerMixins
    {
        /// <summary>
        /// Desktop and start-menu shortcuts to the running exe; outside an install they are only
        /// updated, never added.
        /// </summary>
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
