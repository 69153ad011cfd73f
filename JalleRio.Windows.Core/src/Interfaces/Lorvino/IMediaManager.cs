using System.Threading.Tasks;
using JalleRio.Windows.Common.Logging.Utils;
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// The media (images, videos, PDFs) of presentations: online URLs and their local copies.
    /// </summary>
    public interface IMediaManager
    {
        MediaEntity CreateMediaEntity(string url);

        bool IsLocalUrl(string url);

        /// <summary>
        /// The URL in the one form the media library keys its entries by.
        /// </summary>
        string CreateUnifiedMediaUrl(string url);

        Task<MediaDownloadResult> DownloadMediaAsync(Lid lid, MediaEntity mediaEntity);

        Task<MediaDownloadResult> DownloadMediaIfNotExistingAsync(Lid lid, MediaEntity mediaEntity);
    }
}
