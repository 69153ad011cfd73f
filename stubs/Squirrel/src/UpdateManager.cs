// Small working replacement for Squirrel.Windows' UpdateManager (Squirrel is not served here): updates from a RELEASES list into <root>\app-<version>.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using NuGet;

namespace Squirrel
{
    public class UpdateManager : IUpdateManager
    {
        private static readonly Regex LibEntryRegex = new Regex(@"^lib/[^/]+/(.+)$", RegexOptions.IgnoreCase);
        private readonly string updateUrlOrPath;
        private readonly IFileDownloader urlDownloader;
        private bool disposed;

        /// <param name="urlOrPath">An http(s) URL or a folder that holds RELEASES and the packages it lists.</param>
        /// <param name="applicationName">Defaults to the name of the folder above the running app-x.y.z folder.</param>
        /// <param name="rootDirectory">The folder the app folder is in; defaults to %LOCALAPPDATA%.</param>
        public UpdateManager(string urlOrPath, string applicationName = null, string rootDirectory = null, IFileDownloader urlDownloader = null)
        {
            updateUrlOrPath = urlOrPath;
            RootAppDirectory = Path.Combine(rootDirectory ?? Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                applicationName ?? new DirectoryInfo(ThisAppDirectory()).Parent?.Name ?? string.Empty);
            // A null downloader stays null here, so an http update URL throws a
            // NullReferenceException at the first download, while Squirrel.Windows falls back to
            // its own FileDownloader.
            this.urlDownloader = urlDownloader;
        }

        public string RootAppDirectory { get; }

        private string PackageDirectory => Path.Combine(RootAppDirectory, "packages");

        private string LocalReleasesFile => Path.Combine(PackageDirectory, "RELEASES");

        private bool IsHttp => Uri.TryCreate(updateUrlOrPath, UriKind.Absolute, out var uri) && uri.Scheme.StartsWith("http");

        /// <summary>
        /// ignoreDeltaUpdates has no effect here, because UpdateInfo.Create only picks the newest
        /// full package, whereas Squirrel.Windows applies delta packages when it can.
        /// </summary>
        public async Task<UpdateInfo> CheckForUpdate(bool ignoreDeltaUpdates = false)
        {
            ThrowIfDisposed();
            string remoteReleasesText;
            if (IsHttp)
            {
                var data = await urlDownloader.DownloadUrl(updateUrlOrPath.TrimEnd('/') + "/RELEASES").ConfigureAwait(false);
                remoteReleasesText = Encoding.UTF8.GetString(data);
            }
            else
            {
                if (!Directory.Exists(updateUrlOrPath)) throw new DirectoryNotFoundException("The update folder does not exist: " + updateUrlOrPath);
                remoteReleasesText = File.ReadAllText(Path.Combine(updateUrlOrPath, "RELEASES"), Encoding.UTF8);
            }

            var remoteReleases = ReleaseEntry.ParseReleaseFile(remoteReleasesText.TrimStart('\uFEFF')).ToList();
            if (remoteReleases.Count == 0) throw new Exception("Remote release File is empty or corrupted");
            var currentRelease = ReadLocalReleases().Where(x => !x.IsDelta).OrderBy(x => x.Version).LastOrDefault();
            return UpdateInfo.Create(currentRelease, remoteReleases, PackageDirectory);
        }

        /// <summary>
        /// Fetches each package into the packages folder unless a file with its size and SHA1 is
        /// there already.
        /// </summary>
        public async Task DownloadReleases(IEnumerable<ReleaseEntry> releasesToDownload, Action<int> progress = null)
        {
            ThrowIfDisposed();
            var releases = releasesToDownload.ToList();
            Directory.CreateDirectory(PackageDirectory);
            for (var i = 0; i < releases.Count; i++)
            {
                var release = releases[i];
                var target = Path.Combine(PackageDirectory, release.Filename);
                if (!IsIntact(release, target))
                {
                    if (IsHttp || release.BaseUrl != null)
                    {
                        var url = (release.BaseUrl ?? updateUrlOrPath.TrimEnd('/') + "/") + release.Filename;
                        var done = i;
                        await urlDownloader.DownloadFile(url, target, p => progress?.Invoke((done * 100 + p) / releases.Count)).ConfigureAwait(false);
                    }
                    else
                    {
                        File.Copy(Path.Combine(updateUrlOrPath, release.Filename), target, true);
                    }
                    if (!IsIntact(release, target))
                    {
                        File.Delete(target);
                        throw new InvalidDataException("Size or checksum does not match for " + release.Filename);
                    }
                }
                progress?.Invoke((i + 1) * 100 / releases.Count);
            }
            progress?.Invoke(100);
        }

        /// <summary>
        /// Unpacks the newest release into app-&lt;version&gt;, keeps only its package in the local RELEASES, runs the new version's
        /// exe with --squirrel-install/--squirrel-updated and removes the app folders of other versions than the old and the new one.
        /// </summary>
        public Task<string> ApplyReleases(UpdateInfo updateInfo, Action<int> progress = null)
        {
            ThrowIfDisposed();
            progress?.Invoke(0);
            var release = updateInfo.ReleasesToApply.OrderBy(x => x.Version).LastOrDefault();
            if (release == null)
            {
                progress?.Invoke(100);
                return Task.FromResult(updateInfo.CurrentlyInstalledVersion == null ? null : AppDirectoryFor(updateInfo.CurrentlyInstalledVersion.Version));
            }

            var targetDirectory = AppDirectoryFor(release.Version);
            if (Directory.Exists(targetDirectory)) Directory.Delete(targetDirectory, true);
            Directory.CreateDirectory(targetDirectory);
            using (var zip = ZipFile.OpenRead(Path.Combine(updateInfo.PackageDirectory, release.Filename)))
            {
                foreach (var entry in zip.Entries)
                {
                    var match = LibEntryRegex.Match(Uri.UnescapeDataString(entry.FullName).Replace('\\', '/'));
                    if (!match.Success || entry.FullName.EndsWith("/")) continue;
                    var path = Path.Combine(targetDirectory, match.Groups[1].Value.Replace('/', Path.DirectorySeparatorChar));
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    entry.ExtractToFile(path, true);
                }
            }
            progress?.Invoke(50);

            foreach (var package in Directory.GetFiles(PackageDirectory, "*.nupkg").Where(p => Path.GetFileName(p) != release.Filename))
            {
                TryRun(() => File.Delete(package));
            }
            ReleaseEntry.WriteReleaseFile(new[] { ReleaseEntry.GenerateFromFile(Path.Combine(PackageDirectory, release.Filename)) }, LocalReleasesFile);

            var hookArgument = updateInfo.CurrentlyInstalledVersion == null ? "--squirrel-install" : "--squirrel-updated";
            var newExe = Path.Combine(targetDirectory, UpdateManagerMixins.ThisExeName());
            if (File.Exists(newExe))
            {
                // Only an exe with this process's name is run, with no check that it is
                // Squirrel-aware, and older versions get no --squirrel-obsolete; Squirrel.Windows
                // runs the hooks of the Squirrel-aware exes.
                TryRun(() => Process.Start(newExe, hookArgument + " " + release.Version)?.WaitForExit(15000));
            }

            var keep = new[] { targetDirectory, updateInfo.CurrentlyInstalledVersion == null ? null : AppDirectoryFor(updateInfo.CurrentlyInstalledVersion.Version) };
            foreach (var directory in Directory.GetDirectories(RootAppDirectory, "app-*").Where(d => !keep.Contains(d)))
            {
                TryRun(() => Directory.Delete(directory, true));
            }
            progress?.Invoke(100);
            return Task.FromResult(targetDirectory);
        }

        /// <summary>
        /// Writes "&lt;title&gt;.lnk" (title and company from the exe's version info or the current package) to the exe of the current
        /// version, in each location asked for; with updateOnly only existing links are rewritten.
        /// </summary>
        public void CreateShortcutsForExecutable(string exeName, ShortcutLocation locations, bool updateOnly)
        {
            var exePath = CurrentExePath(exeName);
            // Links point at the exe itself, or at a file of that name in the root folder, not at
            // Update.exe with --processStart as in Squirrel.Windows.
            var target = File.Exists(Path.Combine(RootAppDirectory, exeName)) ? Path.Combine(RootAppDirectory, exeName) : exePath;
            foreach (var link in LinkPaths(exeName, locations))
            {
                if (updateOnly && !File.Exists(link)) continue;
                Directory.CreateDirectory(Path.GetDirectoryName(link));
                var shellType = Type.GetTypeFromProgID("WScript.Shell") ?? throw new PlatformNotSupportedException("Shortcuts need the Windows Script Host.");
                dynamic shell = Activator.CreateInstance(shellType);
                dynamic shortcut = shell.CreateShortcut(link);
                shortcut.TargetPath = target;
                shortcut.WorkingDirectory = Path.GetDirectoryName(exePath);
                shortcut.IconLocation = exePath + ",0";
                shortcut.Save();
            }
        }

        public void RemoveShortcutsForExecutable(string exeName, ShortcutLocation locations)
        {
            foreach (var link in LinkPaths(exeName, locations).Where(File.Exists))
            {
                File.Delete(link);
            }
        }

        /// <summary>
        /// Ends this process and starts exeToStart (default: this exe) from the newest app-x.y.z folder once this process has exited.
        /// </summary>
        public static void RestartApp(string exeToStart = null)
        {
            exeToStart = exeToStart ?? UpdateManagerMixins.ThisExeName();
            var appDirectory = ThisAppDirectory();
            var newest = Directory.GetDirectories(Path.GetDirectoryName(appDirectory) ?? appDirectory, "app-*")
                .Select(d => new { Directory = d, Version = SemanticVersion.TryParse(Path.GetFileName(d).Substring(4), out var v) ? v : null })
                .Where(x => x.Version != null)
                .OrderBy(x => x.Version)
                .Select(x => x.Directory)
                .LastOrDefault() ?? appDirectory;
            var exe = Path.Combine(newest, exeToStart).Replace("'", "''");
            var script = string.Format("Wait-Process -Id {0} -ErrorAction SilentlyContinue; Start-Process -FilePath '{1}'",
                Process.GetCurrentProcess().Id, exe);
            // A hidden PowerShell waits for this process and then starts the exe, where
            // Squirrel.Windows hands this to Update.exe with --processStartAndWait.
            Process.Start(new ProcessStartInfo("powershell.exe", "-NoProfile -WindowStyle Hidden -Command \"" + script.Replace("\"", "\\\"") + "\"")
            {
                UseShellExecute = false,
                CreateNoWindow = true
            });
            Thread.Sleep(500);
            Environment.Exit(0);
        }

        public void Dispose()
        {
            // Only marks the instance disposed; Squirrel.Windows also releases the update lock it
            // holds, which this stub never takes.
            disposed = true;
        }

        private void ThrowIfDisposed()
        {
            if (disposed) throw new ObjectDisposedException(nameof(UpdateManager));
        }

        private static string ThisAppDirectory() => Path.GetDirectoryName(typeof(UpdateManager).Assembly.Location);

        private string AppDirectoryFor(SemanticVersion version) => Path.Combine(RootAppDirectory, "app-" + version);

        private List<ReleaseEntry> ReadLocalReleases()
        {
            return File.Exists(LocalReleasesFile)
                ? ReleaseEntry.ParseReleaseFile(File.ReadAllText(LocalReleasesFile, Encoding.UTF8).TrimStart('\uFEFF')).ToList()
                : new List<ReleaseEntry>();
        }

        private static bool IsIntact(ReleaseEntry release, string path)
        {
            if (!File.Exists(path) || new FileInfo(path).Length != release.Filesize) return false;
            return string.Equals(ReleaseEntry.GenerateFromFile(path).SHA1, release.SHA1, StringComparison.OrdinalIgnoreCase);
        }

        private ReleaseEntry CurrentRelease()
        {
            return ReadLocalReleases().Where(x => !x.IsDelta).OrderBy(x => x.Version).LastOrDefault()
                ?? throw new InvalidOperationException("No release is installed in " + RootAppDirectory);
        }

        private string CurrentExePath(string exeName) => Path.Combine(AppDirectoryFor(CurrentRelease().Version), exeName);

        private IEnumerable<string> LinkPaths(string exeName, ShortcutLocation locations)
        {
            var package = new ZipPackage(Path.Combine(PackageDirectory, CurrentRelease().Filename));
            var exePath = CurrentExePath(exeName);
            var versionInfo = File.Exists(exePath) ? FileVersionInfo.GetVersionInfo(exePath) : null;
            var title = new[] { versionInfo?.ProductName, package.Title, versionInfo?.FileDescription, Path.GetFileNameWithoutExtension(exeName) }
                .First(x => !string.IsNullOrWhiteSpace(x));
            var company = new[] { versionInfo?.CompanyName, package.Authors?.FirstOrDefault(), package.Id }.First(x => !string.IsNullOrWhiteSpace(x));
            foreach (ShortcutLocation location in Enum.GetValues(typeof(ShortcutLocation)))
            {
                if (!locations.HasFlag(location)) continue;
                string directory;
                switch (location)
                {
                    case ShortcutLocation.Desktop: directory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory); break;
                    case ShortcutLocation.StartMenu: directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), "Programs", company); break;
                    case ShortcutLocation.Startup: directory = Environment.GetFolderPath(Environment.SpecialFolder.Startup); break;
                    default: directory = RootAppDirectory; break;
                }
                yield return Path.Combine(directory, title + ".lnk");
            }
        }

        private static void TryRun(Action action)
        {
            try
            {
                action();
            }
            catch (Exception)
            {
                // Best effort: a locked file or folder stays until the next update.
            }
        }
    }
}
