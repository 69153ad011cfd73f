using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// File system access. Writes create the missing folders of the target path.
    /// </summary>
    public interface IFileManager
    {
        bool FileExists(string path);

        /// <summary>
        /// Like <see cref="FileExists"/>, but throws when the file's existence cannot be
        /// determined (e.g. access is denied) instead of answering false.
        /// </summary>
        bool FileExistsWithExceptions(string path);

        /// <summary>
        /// Returns null when the file does not exist.
        /// </summary>
        string ReadTextFile(string path);

        /// <summary>
        /// Returns null when the file does not exist.
        /// </summary>
        byte[] ReadAllBytes(string path);

        long GetFileSize(string path);

        void WriteFile(string path, byte[] data);

        /// <summary>
        /// Returns false when the file could not be written.
        /// </summary>
        Task<bool> WriteFileAsync(string path, byte[] data);

        Task WriteTextFileAsync(string folderPath, string fileName, string contents);

        void CopyFile(string sourcePath, string targetPath, bool overwrite);

        /// <summary>
        /// Returns false when the file is still there afterwards (e.g. it is locked).
        /// </summary>
        bool DeleteFile(string path);

        IEnumerable<string> GetFiles(string folderPath, string searchPattern);

        IEnumerable<string> GetFilesRecursively(string folderPath, string searchPattern);
    }
}
