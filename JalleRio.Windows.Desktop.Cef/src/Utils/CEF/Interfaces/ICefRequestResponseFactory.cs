using JalleRio.Windows.Desktop.Utils.CEF.Models;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    public interface ICefRequestResponseFactory
    {
        /// <summary>
        /// 200 with no body.
        /// </summary>
        CefRequestResponse CreateEmptyResponse();

        /// <summary>
        /// 200 with an empty JSON object.
        /// </summary>
        CefRequestResponse CreateEmptyJsonResponse();

        /// <summary>
        /// The file's content with the mime type of its extension, or 404 when there is no such file.
        /// </summary>
        CefRequestResponse CreateFileResponse(string filePath);
    }
}
