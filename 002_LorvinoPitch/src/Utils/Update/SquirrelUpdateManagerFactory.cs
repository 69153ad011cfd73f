/*
 * Sets up Squirrel updating for Pitch. It resolves the releases and release-notes locations from
 * the registry or falls back to built-in defaults, and it creates UpdateManager instances that
 * download through the app's own binary downloader. HandleSquirrelEvents runs at startup and
 * reacts to install, update, uninstall and first-run events. Its work covers creating and removing
 * shortcuts, moving the execution stub into the root folder, migrating shortcuts from an older
 * product branding, and renaming app-1.* folders whose names hold a four-part version. The folder
 * renaming and shortcut repointing depend on each other: shortcuts are retargeted only while such
 * folders still exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Utils;
using Squirrel;
using IWshRuntimeLibrary;
using Lorvino.Pitch.Utils.App;
using File = System.IO.File;
using JalleRio.Windows.Common.Constants;

namespace Lorvino.Pitch.Utils.Update
{
    using File = System.IO.File;

    public class SquirrelUpdateManagerFactory : ISquirrelUpdateManagerFactory
    {
        /// <summary>
        /// Extension appended to every shortcut title when a shortcut path is built, for example
        /// "Title" becomes "Title.lnk".
        /// </summary>
        private static readonly string LinkExtension = ".lnk";

        private readonly IBinaryDownloaderService binaryDownloaderService;
        private readonly IRegistryStorage registryStorage;

        private const string FallbackReleasesFolderUrl = "https://desktop-updates.example/assets/pitch/win/updates-x64/";
        private const string FallbackReleaseNotesFolderUrl = "https://desktop-updates.example/assets/pitch/win/release-notes/";

        public SquirrelUpdateManagerFactory(IRegistryStorage registryStorage, IBinaryDownloaderService binaryDownloaderService)
        {
            this.binaryDownloaderService = binaryDownloaderService;
            this.registryStorage = registryStorage;
            // Both locations are resolved once, here in the constructor. A registry change made
            // later has no effect on this instance.
            this.UpdateUrl = GetReleasesFolderUrl(registryStorage);
            this.ReleaseNotesUrl = GetReleaseNotesFolderUrl(registryStorage);
        }

        public string UpdateUrl { get; }

        public string ReleaseNotesUrl { get; }

        /// <summary>
        /// Each call builds a new downloader bound to the given token, so cancelling that token
        /// affects only downloads made by the UpdateManager returned here.
        /// </summary>
        public IUpdateManager Create(CancellationToken cancellationToken)
        {
            var fileDownloader = new SquirrelFileDownloader(binaryDownloaderService, cancellationToken);
            return new UpdateManager(this.UpdateUrl, null, null, fileDownloader);
        }

        public static string GetReleaseNotesFolderUrl(IRegistryStorage registryStorage)
        {
            return GetSquirrelUrlFromRegistryOrFallback(registryStorage, RegistryStringStorageKeys.SquirrelPitchReleaseNotesUrl, FallbackReleaseNotesFolderUrl);
        }

        public static string GetReleasesFolderUrl(IRegistryStorage registryStorage)
        {
            return GetSquirrelUrlFromRegistryOrFallback(registryStorage, RegistryStringStorageKeys.SquirrelPitchUpdateUrl, FallbackReleasesFolderUrl);
        }
        private static string GetSquirrelUrlFromRegistryOrFallback(IRegistryStorage registryStorage, RegistryStringStorageKeys registryStorageKey, string fallbackUrl)
        {
            var registryValue = registryStorage.TryReadPerGlobalStringValue(registryStorageKey);
            try
            {
                return (Uri.IsWellFormedUriString(registryValue, UriKind.Absolute) && registryValue.StartsWith("http")) || Path.IsPathRooted(registryValue) ?
                    registryValue : fallbackUrl;
            }
            catch
            {
                return fallbackUrl;
            }
        }

        /// <summary>
        /// Squirrel runs the callback for the event this process was started for. The UpdateManager
        /// here only needs the releases location, so it is built without an app name, root
        /// directory or downloader, and it is disposed once handling ends.
        /// </summary>
        public static void HandleSquirrelEvents()
        {
            try
            {// we can use the standard PitchRegistryStorage, because during the squirrel event we don't and should eventually create a full blown SquirrlUpdateManager,
             // we just need a PitchRegistryStorage to read the SquirrelPitchUpdateUrl
                using (var mgr = new UpdateManager(GetReleasesFolderUrl(new PitchRegistryStorage()), null, null, null))
                {
                    SquirrelAwareApp.HandleEvents(
                      onInitialInstall: v => mgr.CreateShortcutForThisExe(),
                      onAppUpdate: v =>
                      {
                          CopyStubExecutableIfNotPresent(mgr, v);
                          PreprocessExistingLinks();
                          mgr.CreateShortcutForThisExe();
                          RewriteShortcutsIfUpdatedFromNonSemanticVersion(mgr, v);
                      },
                      onAppObsoleted: v => { },
                      onAppUninstall: v => mgr.RemoveShortcutForThisExe(),
                      onFirstRun: () =>
                      {
                          RemovePreviousBranding();
                          TryFixAppFoldersNaming(mgr);
                      });
                }
            }
            catch (Exception e)
            {
                // The crash is reported and then rethrown, so event handling still fails as it
                // would without the report.
                new PitchCrashReporting().ReportCrash(e);
                throw;
            }
        }

        /// <summary>
        /// Each tuple is a shortcut title and the Start Menu Programs subfolder that holds it;
        /// there is currently one entry. PreprocessExistingLinks and RemovePreviousBranding both go
        /// through this list.
        /// </summary>
        private static IEnumerable<ValueTuple<string, string>> GetOldProductBrandings()
        {
            yield return ("Lorvino Business", "Lorvino Inc");
        }

        /// <summary>
        /// The current branding in the same (title, Start Menu subfolder) form, used as the target
        /// name when old links are renamed.
        /// </summary>
        private static ValueTuple<string, string> ProductBrandings => ("Lorvino Next", "Lorvino Inc");

        private static void RemovePreviousBranding()
        {
            var names = new List<string>();
            foreach (var oldBranding in GetOldProductBrandings())
            {
                // Example: "Lorvino Business" becomes "Lorvino Business.lnk", checked on the
                // Desktop, in Programs\Lorvino Inc, and in Startup.
                var previousTitle = string.Format("{0}{1}", oldBranding.Item1, LinkExtension);
                names.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), previousTitle));
                names.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), "Programs", oldBranding.Item2, previousTitle));
                names.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), previousTitle));
            }

            // A missing file does not make File.Delete throw, so only real failures, such as
            // access or locking problems, reach the empty catch. Each path is tried even if an
            // earlier one fails.
            foreach (var name in names)
            {
                try
                {
                    File.Delete(name);
                }
                catch (Exception)
                {
                    // Safety net against removal logic failure.
                }
            }
        }

        private static string GetAppFolderName(Version version)
        {
            return String.Format("app-{0}.{1}.{2}", version.Major, version.Minor, version.Build);
        }

        /// <summary>
        /// Runs only when the root has no "&lt;entry assembly name&gt;.exe". In that case it moves
        /// "&lt;name&gt;_ExecutionStub.exe" from the new version's app folder into the root, and if
        /// either the folder or the stub is missing, it does nothing.
        /// </summary>
        private static void CopyStubExecutableIfNotPresent(UpdateManager updateManager, Version version)
        {
            var pitchExeName = Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetEntryAssembly().Location);
            var rootAppDirectory = updateManager.RootAppDirectory;
            var targetPitchExePath = Path.Combine(rootAppDirectory, String.Format("{0}.exe", pitchExeName));
            if (!File.Exists(targetPitchExePath))
            {
                var appFolder = Path.Combine(rootAppDirectory, GetAppFolderName(version));
                if (Directory.Exists(appFolder))
                {
                    var pitchExecutionStub = Path.Combine(appFolder, String.Format("{0}_ExecutionStub.exe", pitchExeName));
                    if (File.Exists(pitchExecutionStub))
                    {
                        File.Move(pitchExecutionStub, targetPitchExePath);
                    }
                }
            }
        }

        /// <summary>
        /// The sequence is lazy, so Any() and the renaming loop each rescan the root folder.
        /// Renaming, dummy-version lookup and shortcut reverting are all inside the try, and a
        /// failure there is swallowed.
        /// </summary>
        private static void TryFixAppFoldersNaming(UpdateManager updateManager)
        {
            var invalidDirectories = GetAppFoldersWithNonSemanticVersion(updateManager);

            if (invalidDirectories.Any())
            {
                try
                {
                    var dummyVersion = GetUniqueDummyVersionBasedOnAlreadyRenamedFolders(updateManager);
                    RenameAppFoldersWithNonSemanticVersion(invalidDirectories, dummyVersion);
                    RevertShortcutsToStubExecutable(updateManager);
                }
                catch { /*an exception here could cause the app to crash before startup*/ }
            }
        }

        /// <summary>
        /// Gives consecutive numbers starting at dummyVersion. For example, starting at 4, two
        /// folders become app-0.0.4 and app-0.0.5 in the same parent directory.
        /// </summary>
        private static void RenameAppFoldersWithNonSemanticVersion(IEnumerable<string> invalidDirectories, int dummyVersion)
        {
            foreach (var invalidDir in invalidDirectories)
            {
                Directory.Move(invalidDir, Path.Combine(Path.GetDirectoryName(invalidDir), string.Format("app-0.0.{0}", dummyVersion++)));
            }
        }

        /// <summary>
        /// Skips the 8 characters of "app-0.0." and takes the highest number that parses, then adds
        /// 1. With app-0.0.1 and app-0.0.3 present, the result is 4; with none present, it is 1.
        /// Suffixes that do not parse are ignored.
        /// </summary>
        private static int GetUniqueDummyVersionBasedOnAlreadyRenamedFolders(UpdateManager updateManager)
        {
            int result = 0;
            foreach (var dir in Directory.GetDirectories(updateManager.RootAppDirectory, "app-0.0.*"))
            {
                if (int.TryParse(Path.GetFileName(dir).Substring(8), out var buildNumber))
                {
                    result = Math.Max(result, buildNumber);
                }
            }
            return result + 1;
        }

        /// <summary>
        /// Only while four-part app-1.* folders still exist, existing current-branding shortcuts in
        /// each non-AppRoot location are pointed at the Pitch executable inside the new app-X.Y.Z
        /// folder, with that folder set as the working directory.
        /// </summary>
        private static void RewriteShortcutsIfUpdatedFromNonSemanticVersion(UpdateManager updateManager, Version version)
        {
            if (GetAppFoldersWithNonSemanticVersion(updateManager).Any())
            {
                var appFolderPath = Path.Combine(updateManager.RootAppDirectory, GetAppFolderName(version));
                var newExeFullPath = Path.Combine(appFolderPath, ProductConstants.LorvinoPitchExeFileNameWithExtension);
                foreach (ShortcutLocation location in EnumHelpers.GetAllValuesExcept(ShortcutLocation.AppRoot))
                {
                    var targetLink = GetTargetLink(location, "Lorvino Next", "Lorvino Inc");
                    if (File.Exists(targetLink))
                    {
                        UpdateShortcut(targetLink, newExeFullPath, appFolderPath);
                    }
                }
            }
        }

        /// <summary>
        /// Points existing current-branding shortcuts back at the Pitch executable in the root
        /// directory. No working directory is passed, so each shortcut keeps the one it already
        /// had.
        /// </summary>
        private static void RevertShortcutsToStubExecutable(UpdateManager updateManager)
        {
            var pitchExeFullPath = Path.Combine(updateManager.RootAppDirectory, ProductConstants.LorvinoPitchExeFileNameWithExtension);
            foreach (ShortcutLocation location in EnumHelpers.GetAllValuesExcept(ShortcutLocation.AppRoot))
            {
                var targetLink = GetTargetLink(location, "Lorvino Next", "Lorvino Inc");
                if (File.Exists(targetLink))
                {
                    UpdateShortcut(targetLink, pitchExeFullPath);
                }
            }
        }

        private static IEnumerable<string> GetAppFoldersWithNonSemanticVersion(UpdateManager updateManager)
        {
            var rootAppDirectory = updateManager.RootAppDirectory;
            foreach (string appFolderPath in Directory.GetDirectories(rootAppDirectory, "app-1.*"))
            {
                var versionStringPart = Path.GetFileName(appFolderPath).Substring(4);
                if (Version.TryParse(versionStringPart, out var version) && version.Revision > -1)
                {
                    yield return appFolderPath;
                }
            }
        }

        /// <summary>
        /// The shell object is created late-bound through COM. If the result of CreateShortcut is
        /// not an IWshShortcut, nothing is changed or saved.
        /// </summary>
        private static void UpdateShortcut(string shortcutPath, string target, string workingDirectory = null)
        {
            // Create a new instance of IWshShell with the WshShell class
            Type shellType = Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8"));
            dynamic wshShell = Activator.CreateInstance(shellType);
            // Create a shortcut

            if (wshShell.CreateShortcut(shortcutPath) is IWshShortcut MyShortcut)
            {
                MyShortcut.TargetPath = target;
                if (workingDirectory != null)
                    MyShortcut.WorkingDirectory = workingDirectory;
                // Save the shortcut to the specified path
                MyShortcut.Save();
            }
        }

        /// <summary>
        /// For each old branding and each non-AppRoot location, an existing old-titled link is
        /// renamed to the current title in its own location's folder.
        /// </summary>
        static void PreprocessExistingLinks()
        {
            var validLocations = EnumHelpers.GetAllValuesExcept(ShortcutLocation.AppRoot);
            foreach (var oldBranding in GetOldProductBrandings())
            {
                foreach (var location in validLocations)
                {
                    var oldTarget = GetTargetLink(location, oldBranding.Item1, oldBranding.Item2);
                    var newTarget = GetTargetLink(location, ProductBrandings.Item1, ProductBrandings.Item2);
                    if (File.Exists(oldTarget))
                    {
                        try
                        {
                            File.Move(oldTarget, newTarget);
                        }
                        catch (IOException)
                        {
                            // We cannot move it - but we can delete so let's remove it and SquirrelAwareApps will create a new one
                            SafeDelete(oldTarget);
                        }
                        catch (Exception)
                        {
                            // Safety net against link migration failure.
                        }
                    }
                }
            }
        }

        private static void SafeDelete(string oldTarget)
        {
            try
            {
                File.Delete(oldTarget);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Desktop and Startup use the system folders, and StartMenu uses
        /// Programs\&lt;applicationName&gt;. Any other location leaves the folder null, so
        /// Directory.Exists is false and null is returned. That also happens when the folder is
        /// missing, and File.Exists(null) is false, so callers skip such links.
        /// </summary>
        static string GetTargetLink(ShortcutLocation location, string title, string applicationName)
        {
            try
            {
                String linkTargetDirectory = null;
                switch (location)
                {
                    case ShortcutLocation.Desktop:
                        linkTargetDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                        break;
                    case ShortcutLocation.StartMenu:
                        linkTargetDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), "Programs", applicationName);
                        break;
                    case ShortcutLocation.Startup:
                        linkTargetDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
                        break;
                }

                if (!Directory.Exists(linkTargetDirectory))
                {
                    return null;
                }

                return Path.Combine(linkTargetDirectory, (title + LinkExtension));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
