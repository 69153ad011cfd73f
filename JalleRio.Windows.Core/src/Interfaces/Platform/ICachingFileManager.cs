namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Keeps the contents of files in memory so that they are served without disk reads.
    /// </summary>
    public interface ICachingFileManager
    {
        void CacheFilesInFolder(string folderPath, bool recursive, string extension);
    }
}
