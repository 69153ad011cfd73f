using System.Net;

namespace JalleRio.Windows.Common.Logging.Utils
{
    /// <summary>
    /// The outcome of downloading one file: the HTTP status the server answered with, or the
    /// reason no usable answer came.
    /// </summary>
    public class MediaDownloadResult
    {
        private readonly HttpStatusCode? statusCode;
        private readonly string failureReason;

        public MediaDownloadResult(HttpStatusCode statusCode)
        {
            this.statusCode = statusCode;
        }

        /// <param name="failureReason">A short code for the log, e.g. "canceled" or "io_error".</param>
        public MediaDownloadResult(string failureReason)
        {
            this.failureReason = failureReason;
        }

        /// <summary>
        /// A 2xx answer, or 304 when the file at the target is already the server's.
        /// </summary>
        public bool Succeeded()
        {
            return statusCode.HasValue && (IsSuccessStatus(statusCode.Value) || statusCode.Value == HttpStatusCode.NotModified);
        }

        /// <summary>
        /// The server refused the request itself (4xx other than a time-out or a rate limit), so
        /// trying again gives the same answer.
        /// </summary>
        public bool IsNotRetryableFailure()
        {
            if (!statusCode.HasValue)
            {
                return false;
            }

            var code = (int)statusCode.Value;
            return code >= 400 && code < 500 && statusCode.Value != HttpStatusCode.RequestTimeout && code != 429;
        }

        /// <summary>
        /// "success", "http_" and the status number for a failed answer, else the failure reason.
        /// </summary>
        public string ToLogValue()
        {
            if (Succeeded())
            {
                return "success";
            }

            return statusCode.HasValue ? "http_" + (int)statusCode.Value : failureReason;
        }

        public override string ToString()
        {
            return ToLogValue();
        }

        private static bool IsSuccessStatus(HttpStatusCode code)
        {
            return (int)code >= 200 && (int)code < 300;
        }
    }
}
