using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Font;
using JalleRio.Windows.Core.Utils.Platform;
using JalleRio.Windows.Desktop.Utils.Platform;
using Lorvino.Pitch.Models.Enums;
using Lorvino.Pitch.Utils.IO;
using Xunit;

namespace Lorvino.Tests.Export
{
    public class PortableExportTests
    {
        private const string ImageUrl = "https://0101.static.vendor.example/media/photo.png";

        [Fact]
        public async Task CompatibilityCheckTellsKnownUnknownAndFailedApart()
        {
            using (var folder = new ExportTestFolder())
            {
                var checker = new PitchPortableExportCompatibilityChecker(folder.Store, folder.Logging);

                var known = await CreateLorvinoAsync(folder, $"<lorvino><asset kind=\"image\" url=\"{ImageUrl}\"/></lorvino>");
                Assert.Equal(PitchPortableCompatibilityCheckResult.Compatible, await checker.CheckCompatibilityAsync(known));

                var unknown = await CreateLorvinoAsync(folder, "<lorvino><asset kind=\"hologram\" url=\"x\"/></lorvino>");
                Assert.Equal(PitchPortableCompatibilityCheckResult.HasUnknownElements, await checker.CheckCompatibilityAsync(unknown));

                // No xml on disk: the native check cannot load it, which is a failed check.
                var missing = await CreateLorvinoAsync(folder, null);
                Assert.Equal(PitchPortableCompatibilityCheckResult.Failure, await checker.CheckCompatibilityAsync(missing));
            }
        }

        [Fact]
        public async Task PortableFileHoldsTheXmlAndTheMedia()
        {
            using (var folder = new ExportTestFolder())
            {
                var lorvino = await CreateLorvinoAsync(folder, $"<lorvino><asset kind=\"image\" url=\"{ImageUrl}\"/></lorvino>");
                lorvino.Title = "Plan";
                var media = folder.MediaManager.CreateMediaEntity(ImageUrl);
                Directory.CreateDirectory(folder.MediaStore.GetMediaLibraryPath(lorvino.Lid));
                File.WriteAllText(folder.MediaManager.GetMediaFilePath(lorvino.Lid, media), "png");
                var creator = new PitchPortableFileCreator(new LocalResourceManager(folder), folder.FileManager, new SevenZipManager(),
                    folder.Store, folder.MediaManager, folder.MediaStore, new JalleRio.Windows.Common.Utils.SerializationHelper(), folder,
                    new ThumbnailExtractor(), folder, new FontHelper(), new PdfToSwfMediaHelper(folder.MediaManager),
                    new EnvironmentInfoProvider(), folder.Pdom);

                var path = await creator.CreatePortableFileAsync(lorvino, PortableTargetType.Windows, Path.Combine(folder.LorvinoStorageRoot, "out"),
                    false, CancellationToken.None, new Subject<double>());

                using (var zip = ZipFile.OpenRead(path))
                {
                    var xml = new StreamReader(zip.GetEntry("Plan/data/content.xml").Open()).ReadToEnd();
                    Assert.Contains("file=\"repo/" + media.FileName + "\"", xml);
                    Assert.Contains(zip.Entries, entry => entry.FullName == "Plan/data/repo/" + media.FileName);
                }
            }
        }

        internal static async Task<LorvinoDescriptor> CreateLorvinoAsync(ExportTestFolder folder, string xml)
        {
            var lorvino = new LorvinoDescriptor(folder.Store.GenerateNewUniqueLid());
            Assert.True(await folder.Store.AddAndSaveLorvinoDescriptorAsync(lorvino));
            Assert.True(xml == null || await folder.Store.SaveLorvinoXmlAsync(lorvino.Lid, xml));
            return lorvino;
        }
    }
}
