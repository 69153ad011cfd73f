/*
 * Works out a presentation's media folder from the root path the storage path provider gives for
 * its id. It stores media there under the media entity's file name, either by copying a file
 * already on disk or by writing bytes through the file manager.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Common.Utils
{
    /// <summary>
    /// Keeps each presentation's media in a "media" folder beside its other files.
    /// </summary>
    public class MediaStore : IMediaStore
    {
        private const string MediaFolderName = "media";

        private readonly IUserStoragePathProvider userStoragePathProvider;
        private readonly IFileManager fileManager;

        public MediaStore(IUserStoragePathProvider userStoragePathProvider, IFileManager fileManager)
        {
            this.userStoragePathProvider = userStoragePathProvider;
            this.fileManager = fileManager;
        }

        public string GetMediaLibraryPath(Lid lid)
        {
            // Only builds the path; nothing here creates the folder.
            return Path.Combine(userStoragePathProvider.GetLorvinoFilesRootPath(lid), MediaFolderName);
        }

        /// <summary>
        /// Gives the stored path, or null when the copy fails with an I/O or access error; any
        /// other exception reaches the caller.
        /// </summary>
        public string AddLocalMediaFile(Lid lid, string filePath, MediaEntity mediaEntity)
        {
            var storedPath = Path.Combine(GetMediaLibraryPath(lid), mediaEntity.FileName);
            try
            {
                fileManager.CopyFile(filePath, storedPath, true);
                return storedPath;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return null;
            }
        }

        /// <summary>
        /// A failed write is not reported; the library is then left without the file.
        /// </summary>
        public Task AddLocalMediaBytes(Lid lid, byte[] data, MediaEntity mediaEntity)
        {
            return fileManager.WriteFileAsync(Path.Combine(GetMediaLibraryPath(lid), mediaEntity.FileName), data);
        }
    }
}
