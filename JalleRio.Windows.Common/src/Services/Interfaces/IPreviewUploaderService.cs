using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    public interface IPreviewUploaderService
    {
        /// <param name="previews">The preview images, form-URL-encoded.</param>
        /// <returns>False when the upload failed.</returns>
        Task<bool> UploadAsync(Oid oid, byte[] previews, CancellationToken cancellationToken);
    }
}
