using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Desktop.Utils.Update;
using Lorvino.Pitch.Utils.Update;
using Squirrel;
using Xunit;

namespace Lorvino.Tests.Update
{
    public class ApplicationUpdateTests : IRegistryStorage, IUserStoragePathProvider
    {
        private readonly string releases = Path.Combine(Path.GetTempPath(), "lorvino-releases-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public async Task NewerReleaseIsFoundDownloadedAndAppliedThenAnEqualOneIsNoUpdate()
        {
            Directory.CreateDirectory(releases);
            var factory = new SquirrelUpdateManagerFactory(this, null);
            Assert.Equal(releases, factory.UpdateUrl);
            var root = ((UpdateManager)factory.Create(CancellationToken.None)).RootAppDirectory;
            var rootExisted = Directory.Exists(root);
            try
            {
                Directory.CreateDirectory(Path.Combine(root, "packages"));
                File.WriteAllText(Path.Combine(root, "packages", "RELEASES"), new string('A', 40) + " LorvinoPitch-1.0.0-full.nupkg 10");
                var package = Path.Combine(releases, "LorvinoPitch-1.1.0-full.nupkg");
                using (var zip = ZipFile.Open(package, ZipArchiveMode.Create))
                using (var writer = new StreamWriter(zip.CreateEntry("lib/net48/Lorvino.Pitch.exe").Open()))
                {
                    writer.Write("1.1");
                }
                ReleaseEntry.WriteReleaseFile(new[] { ReleaseEntry.GenerateFromFile(package) }, Path.Combine(releases, "RELEASES"));
                var updater = new PitchApplicationUpdater(factory, null, new FileManager(), this);

                var downloader = await updater.CheckUpdateAvailabilityAsync(null, CancellationToken.None);
                Assert.Equal(new Version(1, 0, 0, 0), downloader.UpdateInfo.InstalledVersion);
                Assert.Equal(new Version(1, 1, 0), downloader.UpdateInfo.UpdateVersion);

                var events = await downloader.DownloadAndInstallUpdateAsync(CancellationToken.None).ToList();
                Assert.Contains(events, e => e is DownloadingUpdate);
                Assert.IsType<InstallingUpdate>(events.Last());
                Assert.Equal("1.1", File.ReadAllText(Path.Combine(root, "app-1.1.0", "Lorvino.Pitch.exe")));

                Assert.Null(await updater.CheckUpdateAvailabilityAsync(null, CancellationToken.None));
            }
            finally
            {
                Directory.Delete(releases, true);
                if (rootExisted)
                {
                    Directory.Delete(Path.Combine(root, "packages"), true);
                    Directory.Delete(Path.Combine(root, "app-1.1.0"), true);
                }
                else if (Directory.Exists(root))
                {
                    Directory.Delete(root, true);
                }
            }
        }

        public bool TryReadPerGlobalBoolValue(RegistryBoolStorageKeys key) => false;
        public bool TryWriteGlobalBoolValue(RegistryBoolStorageKeys key, bool value) => false;
        public string TryReadPerGlobalStringValue(RegistryStringStorageKeys key) => key == RegistryStringStorageKeys.SquirrelPitchUpdateUrl ? releases : releases + "-notes";

        public string LorvinoStorageRoot => releases;
        public string GetLorvinoFilesRootPath(JalleRio.Windows.Common.Models.Lid lid) => throw new NotSupportedException();
        public string GetPrezisContentPath() => throw new NotSupportedException();
        public TemporaryFile GetTemporaryFile() => throw new NotSupportedException();
    }
}
