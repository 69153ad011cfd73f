/*
 * Works out a presentation's preview path from its files root and writes or looks up the image
 * there through the file manager. Both public methods return null instead of throwing when no path
 * can be made.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Core.Utils.Platform
{
    /// <summary>
    /// Keeps a presentation's preview image as "preview.png" in the presentation's folder, so it
    /// goes when the presentation is removed.
    /// </summary>
    public class ThumbnailImageCache : IThumbnailImageCache
    {
        public const string PreviewFileName = "preview.png";

        private readonly IUserStoragePathProvider userStoragePathProvider;
        private readonly IFileManager fileManager;

        public ThumbnailImageCache(IUserStoragePathProvider userStoragePathProvider, IFileManager fileManager)
        {
            this.userStoragePathProvider = userStoragePathProvider;
            this.fileManager = fileManager;
        }

        public async Task<Uri> SavePreviewThumbnailAsync(Lid lid, byte[] imageData)
        {
            var path = GetPath(lid);
            // Missing or empty image data writes nothing and returns null, the same as a failed
            // write.
            if (path == null || imageData == null || imageData.Length == 0)
            {
                return null;
            }

            // The Uri is returned only when the file manager reports a successful write; a false
            // result gives null.
            return await fileManager.WriteFileAsync(path, imageData) ? new Uri(path) : null;
        }

        public string GetPreviewThumbnailPath(Lid lid)
        {
            var path = GetPath(lid);
            // Existence is checked on each call, so a preview deleted from disk gives null rather
            // than a stale path.
            return path != null && fileManager.FileExists(path) ? path : null;
        }

        /// <summary>
        /// Null when nobody is signed in.
        /// </summary>
        private string GetPath(Lid lid)
        {
            try
            {
                // Only InvalidOperationException from the path provider becomes null; any other
                // exception reaches the caller.
                return Path.Combine(userStoragePathProvider.GetLorvinoFilesRootPath(lid), PreviewFileName);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }
}
