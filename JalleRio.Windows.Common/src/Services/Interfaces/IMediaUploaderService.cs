using System;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Common.Services.Models.Tokens;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// Uploads a media file in three steps: initialize, upload, finalize.
    /// </summary>
    public interface IMediaUploaderService
    {
        Task<ServiceRequestResult<UploadToken>> InitializeUploadAsync(EditorMediaUploadFile file);

        Task<ServiceRequestResult<UploadedFileLocation>> UploadAsync(EditorMediaUploadFile file, UploadToken uploadToken, CancellationToken cancellationToken, IObserver<UploadProgress> progressObserver);

        /// <typeparam name="T">MediaUploadResultWithConversionToken for a file that is to be converted.</typeparam>
        Task<ServiceRequestResult<T>> FinalizeUploadAsync<T>(EditorMediaUploadFile file, UploadToken uploadToken)
            where T : MediaUploadResult;
    }
}
