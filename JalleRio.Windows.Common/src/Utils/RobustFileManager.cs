/*
 * Reads and writes files while holding them with no sharing, so no other process can open a file
 * during the operation. Each operation runs through WithRetriesAsync, which repeats it while the
 * file is held elsewhere. Every failure is turned into a fallback result: null for reads, false
 * for writes.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;

namespace JalleRio.Windows.Common.Utils
{
    public class RobustFileManager : IRobustFileManager
    {
        /// <summary>
        /// Up to five attempts with four 200 ms pauses between them, so about 800 ms of waiting
        /// before giving up.
        /// </summary>
        private const int Attempts = 5;
        private static readonly TimeSpan RetryDelay = TimeSpan.FromMilliseconds(200);

        public Task<string> ReadTextExclusivelyAsync(string path)
        {
            return WithRetriesAsync(async () =>
            {
                using (var reader = new StreamReader(OpenExclusively(path, FileMode.Open, FileAccess.Read), Encoding.UTF8))
                {
                    return await reader.ReadToEndAsync();
                }
            }, null);
        }

        public Task<byte[]> ReadAllBytesExclusively(string path)
        {
            return WithRetriesAsync(async () =>
            {
                using (var stream = OpenExclusively(path, FileMode.Open, FileAccess.Read))
                using (var data = new MemoryStream())
                {
                    await stream.CopyToAsync(data);
                    return data.ToArray();
                }
            }, null);
        }

        public Task<bool> WriteTextFileExclusivelyAsync(string path, string contents)
        {
            return WithRetriesAsync(async () =>
            {
                // Missing parent folders are created first, so a write into a new folder does not
                // fail as not found.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                // Create truncates an existing file; the encoding writes no byte order mark.
                using (var writer = new StreamWriter(OpenExclusively(path, FileMode.Create, FileAccess.Write), new UTF8Encoding(false)))
                {
                    await writer.WriteAsync(contents);
                }

                // Reached only after the writer is disposed, so the text has been flushed.
                return true;
            }, false);
        }

        private static FileStream OpenExclusively(string path, FileMode mode, FileAccess access)
        {
            // The true flag opens the stream for asynchronous I/O, with a 4096-byte buffer.
            return new FileStream(path, mode, access, FileShare.None, 4096, true);
        }

        /// <summary>
        /// A missing file fails at once; a file held by another process is tried again a few times
        /// before the failure result is given.
        /// </summary>
        private static async Task<T> WithRetriesAsync<T>(Func<Task<T>> action, T failureResult)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    return await action();
                }
                catch (Exception e) when (e is FileNotFoundException || e is DirectoryNotFoundException)
                {
                    return failureResult;
                }
                catch (Exception e) when (attempt < Attempts && (e is IOException || e is UnauthorizedAccessException))
                {
                    // The filter is checked on each attempt: on attempt 5 the same errors skip
                    // this clause and reach the last one.
                    await Task.Delay(RetryDelay);
                }
                catch (Exception)
                {
                    return failureResult;
                }
            }
        }
    }
}
