using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Squirrel;
using Xunit;

namespace Lorvino.Tests.Stubs
{
    public class SquirrelTests
    {
        [Fact]
        public void ANewerReleaseInTheUpdateFolderIsDownloadedAndAppliedAndThenNoLongerOffered()
        {
            var temp = Path.Combine(Path.GetTempPath(), "squirrel-" + Guid.NewGuid().ToString("N"));
            var releasesFolder = Path.Combine(temp, "releases");
            var packages = Path.Combine(temp, "MyApp", "packages");
            Directory.CreateDirectory(releasesFolder);
            Directory.CreateDirectory(packages);
            try
            {
                File.WriteAllText(Path.Combine(packages, "RELEASES"), new string('A', 40) + " MyApp-1.0.0-full.nupkg 10");
                var package = Path.Combine(releasesFolder, "MyApp-1.1.0-full.nupkg");
                using (var zip = ZipFile.Open(package, ZipArchiveMode.Create))
                using (var writer = new StreamWriter(zip.CreateEntry("lib/net45/sub/hello.txt").Open()))
                {
                    writer.Write("v1.1");
                }
                ReleaseEntry.WriteReleaseFile(new[] { ReleaseEntry.GenerateFromFile(package) }, Path.Combine(releasesFolder, "RELEASES"));

                using (var manager = new UpdateManager(releasesFolder, "MyApp", temp))
                {
                    var info = manager.CheckForUpdate().Result;
                    Assert.Equal(new Version(1, 0, 0, 0), info.CurrentlyInstalledVersion.Version.Version);
                    Assert.Equal(new Version(1, 1, 0, 0), info.FutureReleaseEntry.Version.Version);
                    Assert.Single(info.ReleasesToApply);

                    manager.DownloadReleases(info.ReleasesToApply).Wait();
                    Assert.True(File.Exists(Path.Combine(info.PackageDirectory, "MyApp-1.1.0-full.nupkg")));

                    var appDirectory = manager.ApplyReleases(info).Result;
                    Assert.Equal(Path.Combine(temp, "MyApp", "app-1.1.0"), appDirectory);
                    Assert.Equal("v1.1", File.ReadAllText(Path.Combine(appDirectory, "sub", "hello.txt")));
                    Assert.Equal(new Version(1, 1, 0, 0), manager.CurrentlyInstalledVersion(Path.Combine(appDirectory, "MyApp.exe")).Version);

                    var again = manager.CheckForUpdate().Result;
                    Assert.Empty(again.ReleasesToApply);
                    Assert.Equal(new Version(1, 1, 0, 0), again.FutureReleaseEntry.Version.Version);
                }

                var entry = ReleaseEntry.ParseReleaseFile(File.ReadAllText(Path.Combine(packages, "RELEASES"), Encoding.UTF8)).Single();
                Assert.Equal("MyApp", entry.PackageName);
                Assert.False(entry.IsDelta);
            }
            finally
            {
                Directory.Delete(temp, true);
            }
        }

        [Fact]
        public void SquirrelArgumentsCallTheirHandlerWithTheVersion()
        {
            Version updated = null;
            var firstRun = false;
            SquirrelAwareApp.HandleEvents(onAppUpdate: v => updated = v, arguments: new[] { "--squirrel-updated", "2.3.4" });
            SquirrelAwareApp.HandleEvents(onFirstRun: () => firstRun = true, arguments: new[] { "--squirrel-firstrun" });
            Assert.Equal(new Version(2, 3, 4, 0), updated);
            Assert.True(firstRun);
        }
    }
}
