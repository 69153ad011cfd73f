using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Each presentation's local media library, where a media file is kept under its entity's
    /// file name.
    /// </summary>
    public interface IMediaStore
    {
        string GetMediaLibraryPath(Lid lid);

        /// <summary>
        /// Copies the file into the library; returns the stored copy's path, or null when it could
        /// not be stored.
        /// </summary>
        string AddLocalMediaFile(Lid lid, string filePath, MediaEntity mediaEntity);

        Task AddLocalMediaBytes(Lid lid, byte[] data, MediaEntity mediaEntity);
    }
}
