/*
 * Exports one saved presentation holding a single image to the portable Windows format and checks
 * that the image's local copy is packed and that the XML points at it. Its helper saves a
 * descriptor and optional XML into a test folder's store, and the diagnostic package tests share
 * it.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Font;
using JalleRio.Windows.Core.Utils.Platform;
using JalleRio.Windows.Desktop.Utils.IO;
using JalleRio.Windows.Desktop.Utils.Platform;
using Lorvino.Pitch.Utils.IO;
using Xunit;

namespace Lorvino.Tests.Export
{
    public class PortableExportTests
    {
        private const string ImageUrl = "https://0101.static.vendor.example/media/photo.png";

        [Fact]
        public async Task PortableFileHoldsTheXmlAndTheMedia()
        {
            using (var folder = new ExportTestFolder())
            {
                var lorvino = await CreateLorvinoAsync(folder, $"<lorvino><asset kind=\"image\" url=\"{ImageUrl}\"/></lorvino>");
                lorvino.Title = "Plan";
                // The media entity derived from the URL fixes the file name that both the media
                // library and the packed XML use.
                var media = folder.MediaManager.CreateMediaEntity(ImageUrl);
                Directory.CreateDirectory(folder.MediaStore.GetMediaLibraryPath(lorvino.Lid));
                // The library copy is written here so that the exporter finds the image locally.
                File.WriteAllText(folder.MediaManager.GetMediaFilePath(lorvino.Lid, media), "png");
                var creator = new PitchPortableFileCreator(new LocalResourceManager(folder), folder.FileManager, new SevenZipManager(),
                    folder.Store, folder.MediaManager, folder.MediaStore, new JalleRio.Windows.Common.Utils.SerializationHelper(), folder,
                    new ThumbnailExtractor(), folder, new FontHelper(), new PdfToSwfMediaHelper(folder.MediaManager),
                    new EnvironmentInfoProvider(), folder.Pdom);

                var progress = new List<double>();
                // Single asserts that the Windows target yields exactly one file.
                var path = (await new PortableFileManager(creator).CreatePortableFilesAsync(lorvino, PortableTargetType.Windows,
                    Path.Combine(folder.LorvinoStorageRoot, "out"), false, CancellationToken.None, Observer.Create<double>(progress.Add))).Single();
                Assert.Equal(1, progress.Last()); // the caller's observer gets the progress

                using (var zip = ZipFile.OpenRead(path))
                {
                    var xml = new StreamReader(zip.GetEntry("Plan/data/content.xml").Open()).ReadToEnd();
                    // The image reference is rewritten to a relative path under repo, matching
                    // where the file is packed in the zip.
                    Assert.Contains("file=\"repo/" + media.FileName + "\"", xml);
                    Assert.Contains(zip.Entries, entry => entry.FullName == "Plan/data/repo/" + media.FileName);
                }
            }
        }

        internal static async Task<LorvinoDescriptor> CreateLorvinoAsync(ExportTestFolder folder, string xml)
        {
            var lorvino = new LorvinoDescriptor(folder.Store.GenerateNewUniqueLid());
            Assert.True(await folder.Store.AddAndSaveLorvinoDescriptorAsync(lorvino));
            // A null xml skips saving XML, leaving a presentation with only a descriptor.
            Assert.True(xml == null || await folder.Store.SaveLorvinoXmlAsync(lorvino.Lid, xml));
            return lorvino;
        }
    }
}
