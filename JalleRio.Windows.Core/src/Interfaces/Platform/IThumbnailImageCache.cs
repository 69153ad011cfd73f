using System;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    public interface IThumbnailImageCache
    {
        /// <summary>
        /// Stores the presentation's preview image; returns where it was stored, or null.
        /// </summary>
        Task<Uri> SavePreviewThumbnailAsync(Lid lid, byte[] imageData);

        /// <summary>
        /// Where the presentation's preview image is stored; null when it has none.
        /// </summary>
        string GetPreviewThumbnailPath(Lid lid);
    }
}
