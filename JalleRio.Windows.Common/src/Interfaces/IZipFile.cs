using System;
using System.Text;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// A zip archive being built in memory; nothing is written to disk before <see cref="Save"/>.
    /// </summary>
    public interface IZipFile : IDisposable
    {
        /// <summary>
        /// Adds the file's current contents under the given path inside the archive.
        /// </summary>
        void AddFile(string entryPath, string filePath);

        void AddContent(string entryPath, string content, Encoding encoding);

        void Save(string path);
    }
}
