using System.IO;
using System.IO.Compression;
using System.Text;
using JalleRio.Windows.Common.Interfaces;

namespace JalleRio.Windows.Common.Utils
{
    /// <summary>
    /// A zip archive built in memory and written out by Save; nothing can be added afterwards.
    /// </summary>
    public sealed class ZipArchiveFile : IZipFile
    {
        private readonly MemoryStream content = new MemoryStream();
        private readonly ZipArchive archive;
        private readonly CompressionLevel compressionLevel;

        public ZipArchiveFile(bool compress)
        {
            compressionLevel = compress ? CompressionLevel.Optimal : CompressionLevel.NoCompression;
            archive = new ZipArchive(content, ZipArchiveMode.Create, true);
        }

        /// <summary>
        /// The file is read with sharing, so a log another process still writes can be added.
        /// </summary>
        public void AddFile(string entryPath, string filePath)
        {
            using (var source = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                AddEntry(entryPath, source);
            }
        }

        public void AddContent(string entryPath, string content, Encoding encoding)
        {
            using (var source = new MemoryStream(encoding.GetBytes(content)))
            {
                AddEntry(entryPath, source);
            }
        }

        public void Save(string path)
        {
            archive.Dispose();
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllBytes(path, content.ToArray());
        }

        public void Dispose()
        {
            archive.Dispose();
            content.Dispose();
        }

        private void AddEntry(string entryPath, Stream source)
        {
            // Zip entry names use forward slashes, whatever separator the path was built with.
            using (var entry = archive.CreateEntry(entryPath.Replace('\\', '/'), compressionLevel).Open())
            {
                source.CopyTo(entry);
            }
        }
    }
}
