using System.Net;

namespace JalleRio.Windows.Desktop.Utils.CEF
{
    /// <summary>
    /// The status and mime type a <see cref="Models.CefRequestResponse"/> is answered with.
    /// </summary>
    public class CefRequestResponseDetails
    {
        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.OK;

        /// <summary>
        /// Null lets the resource handler take it from the requested URL's extension.
        /// </summary>
        public string MimeType { get; set; }
    }
}
