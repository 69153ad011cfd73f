using System.Net;

namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// A backend answer passed on to the editor as it came.
    /// </summary>
    public class ResponseWithStatusCode
    {
        public ResponseWithStatusCode(HttpStatusCode statusCode, byte[] response, string contentType)
        {
            StatusCode = statusCode;
            Response = response;
            ContentType = contentType;
        }

        public HttpStatusCode StatusCode { get; }

        /// <summary>
        /// The body; null when there was none.
        /// </summary>
        public byte[] Response { get; }

        public string ContentType { get; }
    }
}
