/*
 * Opens the installed desktop app, or failing that the web dashboard, when asked for the dashboard
 * address. It looks for the app's executable first through a registry file association and then in
 * a fixed Program Files folder, and any failure along the way either falls back or is swallowed.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using JalleRio.Windows.Desktop.Interfaces;

namespace Lorvino.Desktop.Utils.App
{
    public class PitchOtherProductLauncher : IOtherProductLauncher
    {
        public void OpenOtherAppOrWebDashboard(string url)
        {
            // Only this exact string, trailing slash included, triggers anything; any other url
            // does nothing.
            if (url == "https://lorvino.com/dashboard/")
            {
                try
                {
                    // A null from TryFindCoreApplication means no app was found, so the url itself
                    // is started instead; errors from either start are swallowed.
                    Process.Start(TryFindCoreApplication() ?? new ProcessStartInfo(url));
                }
                catch
                {
                    // ignored
                }
            }
        }

        public virtual ProcessStartInfo TryFindCoreApplication()
        {
            try
            {
                return new ProcessStartInfo
                {
                    Arguments = "activateApp",
                    FileName = FindCoreAppInstallPath()
                };
            }
            catch
            {
                return null;
            }
        }

        public virtual string FindCoreAppInstallPath()
        {
            using (var classesRootKey = Registry.ClassesRoot.OpenSubKey(@"Lorvino.pez\DefaultIcon"))
            {
                // The registered icon path is taken as the executable and may be quoted, so the
                // quotes are trimmed. A path that names no file (an icon index, a removed app) is
                // not taken.
                if (classesRootKey?.GetValue(null) is string appPath && File.Exists(appPath.Trim('"'))) return appPath.Trim('"');
            }
            var classicAppPath = Path.Combine(GetProgramFilesPath(), "Lorvino Classic", "Lorvino.Classic.exe");
            if (File.Exists(classicAppPath))
            {
                return classicAppPath;
            }

            throw new FileNotFoundException();
        }

        public virtual string GetProgramFilesPath()
        {
            // On 64-bit Windows both branches reach the 32-bit Program Files folder: a 32-bit
            // process sees it as ProgramFiles, a 64-bit process must ask for ProgramFiles(x86).
            if (!Environment.Is64BitProcess)
            {
                return Environment.GetEnvironmentVariable("ProgramFiles");
            }

            return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
        }
    }
}
