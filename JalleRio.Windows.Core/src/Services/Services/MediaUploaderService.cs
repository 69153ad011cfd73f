/*
 * Runs a three-step media upload against api/media/uploads in which the token from the first step
 * addresses the other two, so callers call initialize, upload and finalize in that order.
 * UploadPath builds that address from the token, and ToResult turns every response into a
 * ServiceRequestResult.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Common.Services.Models.Tokens;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Services.Fluent;

namespace JalleRio.Windows.Services.Services
{
    /// <summary>
    /// Initialize announces the file and gets a token; upload sends its bytes as multipart form
    /// data; finalize makes it a media entry (with a conversion token when it is to be converted).
    /// </summary>
    public class MediaUploaderService : IMediaUploaderService
    {
        private readonly IFluentRequestFactory requestFactory;

        public MediaUploaderService(IFluentRequestFactory requestFactory)
        {
            this.requestFactory = requestFactory;
        }

        public async Task<ServiceRequestResult<UploadToken>> InitializeUploadAsync(EditorMediaUploadFile file)
        {
            var response = await requestFactory.Create(HttpMethod.Post, "api/media/uploads")
                .WithAuth()
                .WithJson(new { file.Name, file.Size, file.MimeType, file.IsConversionNeeded })
                .TrySendAsync();
            return ToResult<UploadToken>(response);
        }

        public async Task<ServiceRequestResult<UploadedFileLocation>> UploadAsync(EditorMediaUploadFile file, UploadToken uploadToken,
            CancellationToken cancellationToken, IObserver<UploadProgress> progressObserver)
        {
            Stream source;
            try
            {
                // A file that is missing, locked or unreadable ends the upload with a failed
                // result instead of an exception; any other exception still propagates.
                source = File.OpenRead(file.Path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return new ServiceRequestResult<UploadedFileLocation>(false, null);
            }

            // Disposing the multipart body when the request ends also disposes the parts added to
            // it.
            using (var body = new MultipartFormDataContent())
            {
                var fileContent = new ProgressStreamContent(source, progressObserver);
                // A null MIME type falls back to the generic binary type, and a null name falls
                // back to the file name taken from the path.
                fileContent.Headers.ContentType = new MediaTypeHeaderValue(file.MimeType ?? "application/octet-stream");
                body.Add(fileContent, "file", file.Name ?? Path.GetFileName(file.Path));
                var response = await requestFactory.Create(HttpMethod.Put, UploadPath(uploadToken))
                    .WithAuth()
                    .WithContent(body)
                    .TrySendAsync(cancellationToken);
                return ToResult<UploadedFileLocation>(response);
            }
        }

        public async Task<ServiceRequestResult<T>> FinalizeUploadAsync<T>(EditorMediaUploadFile file, UploadToken uploadToken)
            where T : MediaUploadResult
        {
            var response = await requestFactory.Create(HttpMethod.Post, UploadPath(uploadToken) + "/finalize").WithAuth().TrySendAsync();
            return ToResult<T>(response);
        }

        private static string UploadPath(UploadToken uploadToken)
        {
            // The token is escaped so it stays one path segment. A null token gives the bare path
            // api/media/uploads/.
            return "api/media/uploads/" + Uri.EscapeDataString(uploadToken?.Token ?? string.Empty);
        }

        internal static ServiceRequestResult<T> ToResult<T>(FluentResponse response)
        {
            // The body is parsed even on failure, so T may hold an error payload. With no response
            // the value is default(T), which is null for reference types.
            return new ServiceRequestResult<T>(response?.IsSuccess == true, response == null ? default(T) : response.ReadJson<T>());
        }
    }
}
