using System;
using System.Collections.Generic;
using System.Net;

namespace JalleRio.Windows.Desktop.Utils.CEF.Models
{
    /// <summary>
    /// The answer the program gives to one browser request: status, mime type, extra headers and body.
    /// </summary>
    public class CefRequestResponse
    {
        public CefRequestResponse(CefRequestResponseDetails details, byte[] responseData)
        {
            details = details ?? new CefRequestResponseDetails();
            StatusCode = details.StatusCode;
            MimeType = details.MimeType;
            ResponseData = responseData;
        }

        public HttpStatusCode StatusCode { get; }

        public string MimeType { get; }

        /// <summary>
        /// The body; null means an empty body.
        /// </summary>
        public byte[] ResponseData { get; }

        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }
}
