/*
 * Builds canned answers for browser requests through the ToResponse extensions: empty plain-text
 * and empty JSON bodies, and file contents read through the injected IFileManager with a mime type
 * that MimeMappings derives from the path.
 */
using System.Net;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;

namespace JalleRio.Windows.Desktop.Utils.CEF.Factories
{
    public class CefRequestResponseFactory : ICefRequestResponseFactory
    {
        private readonly IFileManager fileManager;

        public CefRequestResponseFactory(IFileManager fileManager)
        {
            this.fileManager = fileManager;
        }

        public CefRequestResponse CreateEmptyResponse()
        {
            return new byte[0].ToResponse(new CefRequestResponseDetails { MimeType = "text/plain" });
        }

        public CefRequestResponse CreateEmptyJsonResponse()
        {
            return "{}".ToResponse(new CefRequestResponseDetails { MimeType = CefRequestResponseExtensions.JsonMimeType });
        }

        public CefRequestResponse CreateFileResponse(string filePath)
        {
            // A missing file yields an empty plain-text 404 instead of an exception from reading
            // it.
            if (!fileManager.FileExists(filePath))
            {
                return new byte[0].ToResponse(new CefRequestResponseDetails { StatusCode = HttpStatusCode.NotFound, MimeType = "text/plain" });
            }

            // The whole file is read into memory at once.
            return fileManager.ReadAllBytes(filePath).ToResponse(new CefRequestResponseDetails { MimeType = MimeMappings.GetMimeType(filePath) });
        }
    }
}
