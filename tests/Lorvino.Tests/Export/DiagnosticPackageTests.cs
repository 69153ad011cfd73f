/*
 * Builds a diagnostic package for one saved presentation in a throwaway folder, then opens the
 * resulting zip and checks that it holds that presentation's XML and descriptor.
 */
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Utils;
using Lorvino.Pitch.Utils.IO;
using Xunit;

namespace Lorvino.Tests.Export
{
    public class DiagnosticPackageTests
    {
        [Fact]
        public async Task PackageHoldsTheLorvinosFolder()
        {
            using (var folder = new ExportTestFolder())
            {
                var lorvino = await PortableExportTests.CreateLorvinoAsync(folder, "<lorvino/>");
                var creator = new PbizFileCreator(new CompressionLibrary(), new JalleRio.Windows.Common.Logging.DiagnosticsLoggingHelper(folder.Logger),
                    folder.FileManager, folder, folder.Logging, new SystemInfoProvider(folder, new SerializationHelper()));
                var target = Path.Combine(folder.LorvinoStorageRoot, "diagnostics");

                Assert.True(creator.CreatePbizFile(lorvino, target).IsSuccessful);

                // The file always ends in .pbizw.
                using (var zip = ZipFile.OpenRead(target + ".pbizw"))
                {
                    // Entries sit under a folder named by the lid's value rather than at the zip's
                    // root.
                    Assert.NotNull(zip.GetEntry(lorvino.Lid.Value + "/lorvino.xml"));
                    Assert.NotNull(zip.GetEntry(lorvino.Lid.Value + "/descriptor.json"));
                }
            }
        }
    }
}
