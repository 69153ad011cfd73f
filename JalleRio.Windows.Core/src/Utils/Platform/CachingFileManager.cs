using System;
using System.IO;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Core.Utils.Platform
{
    /// <summary>
    /// Reads the files once, so that the operating system keeps them in its file cache and the
    /// editor loads them quickly. A missing folder or an unreadable file is skipped.
    /// </summary>
    public class CachingFileManager : ICachingFileManager
    {
        private const int BufferSize = 81920;

        public void CacheFilesInFolder(string folderPath, bool recursive, string extension)
        {
            if (!Directory.Exists(folderPath))
            {
                return;
            }

            var buffer = new byte[BufferSize];
            var option = recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            foreach (var file in Directory.EnumerateFiles(folderPath, "*" + extension, option))
            {
                try
                {
                    using (var stream = File.OpenRead(file))
                    {
                        while (stream.Read(buffer, 0, buffer.Length) > 0)
                        {
                        }
                    }
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    // Read from disk when the editor asks for it.
                }
            }
        }
    }
}
