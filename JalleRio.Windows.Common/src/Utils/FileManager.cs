/*
 * Wraps System.IO file operations. Reads return null when the file is missing, and writes and
 * copies create the target's folder first. WriteFileAsync and DeleteFile report I/O and access
 * failures as false, while the other methods let exceptions through.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;

namespace JalleRio.Windows.Common.Utils
{
    public class FileManager : IFileManager
    {
        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Only a missing file or folder gives false. Access or path errors are thrown. A path that
        /// names a directory also gives false, because of the Directory attribute check.
        /// </summary>
        public bool FileExistsWithExceptions(string path)
        {
            try
            {
                return (File.GetAttributes(path) & FileAttributes.Directory) == 0;
            }
            catch (FileNotFoundException)
            {
                return false;
            }
            catch (DirectoryNotFoundException)
            {
                return false;
            }
        }

        public string ReadTextFile(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public byte[] ReadAllBytes(string path)
        {
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public long GetFileSize(string path)
        {
            // Throws for a missing file instead of returning a size.
            return new FileInfo(path).Length;
        }

        public void WriteFile(string path, byte[] data)
        {
            CreateFolderOf(path);
            File.WriteAllBytes(path, data);
        }

        public async Task<bool> WriteFileAsync(string path, byte[] data)
        {
            try
            {
                CreateFolderOf(path);
                // FileMode.Create overwrites an existing file. The last argument turns on
                // asynchronous I/O.
                using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None, 4096, true))
                {
                    await stream.WriteAsync(data, 0, data.Length);
                }

                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // Any other exception, such as an invalid path, still propagates.
                return false;
            }
        }

        public async Task WriteTextFileAsync(string folderPath, string fileName, string contents)
        {
            Directory.CreateDirectory(folderPath);
            // false overwrites the file instead of appending. UTF8Encoding(false) writes no
            // byte-order mark.
            using (var writer = new StreamWriter(Path.Combine(folderPath, fileName), false, new UTF8Encoding(false)))
            {
                await writer.WriteAsync(contents);
            }
        }

        public void CopyFile(string sourcePath, string targetPath, bool overwrite)
        {
            CreateFolderOf(targetPath);
            File.Copy(sourcePath, targetPath, overwrite);
        }

        public bool DeleteFile(string path)
        {
            try
            {
                // File.Delete does not throw for a missing file, so that case also returns true. A
                // missing folder raises an IOException, which gives false.
                File.Delete(path);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }

        public IEnumerable<string> GetFiles(string folderPath, string searchPattern)
        {
            return Directory.GetFiles(folderPath, searchPattern);
        }

        public IEnumerable<string> GetFilesRecursively(string folderPath, string searchPattern)
        {
            return Directory.GetFiles(folderPath, searchPattern, SearchOption.AllDirectories);
        }

        private static void CreateFolderOf(string path)
        {
            // The path is resolved first because a bare name such as "a.txt" has an empty
            // directory name, which CreateDirectory rejects. Its full path gives the current
            // folder.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        }
    }
}
