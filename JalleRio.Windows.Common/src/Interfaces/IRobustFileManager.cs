using System.Threading.Tasks;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Reads and writes files with exclusive access, retrying for a while when another process
    /// (e.g. a virus scanner) holds the file. None of these throw.
    /// </summary>
    public interface IRobustFileManager
    {
        /// <summary>
        /// Returns null when the file does not exist or cannot be read.
        /// </summary>
        Task<string> ReadTextExclusivelyAsync(string path);

        /// <summary>
        /// Returns null when the file does not exist or cannot be read.
        /// </summary>
        Task<byte[]> ReadAllBytesExclusively(string path);

        /// <summary>
        /// Returns false when the file cannot be written.
        /// </summary>
        Task<bool> WriteTextFileExclusivelyAsync(string path, string contents);
    }
}
