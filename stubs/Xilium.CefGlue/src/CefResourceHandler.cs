// Stand-in for Xilium.CefGlue's CefResourceHandler (CEF is not served here): the handler base class, with the browser's side of one request (ServeAsync).
using System.IO;
using System.Threading.Tasks;

namespace Xilium.CefGlue
{
    public abstract class CefResourceHandler
    {
        private const int ReadBufferSize = 64 * 1024;

        /// <summary>
        /// Starts handling the request; call callback.Continue() when the response headers are
        /// ready. False cancels the request.
        /// </summary>
        protected abstract bool ProcessRequest(CefRequest request, CefCallback callback);

        /// <summary>
        /// Fills in the response; responseLength is -1 when unknown.
        /// </summary>
        protected abstract void GetResponseHeaders(CefResponse response, out long responseLength, out string redirectUrl);

        /// <summary>
        /// Writes at most bytesToRead bytes to response. False ends the body; true with bytesRead 0 means more data comes after callback.Continue().
        /// </summary>
        protected abstract bool ReadResponse(Stream response, int bytesToRead, out int bytesRead, CefCallback callback);

        protected abstract void Cancel();

        /// <summary>
        /// Stand-in only: does what the browser does with this handler for one request (process, headers, read the body to its end).
        /// Response is null when the handler cancelled the request.
        /// </summary>
        public async Task<(CefResponse Response, byte[] Body, string RedirectUrl)> ServeAsync(CefRequest request)
        {
            var callback = new CefCallback();
            if (!ProcessRequest(request, callback) || !await callback.Completion.ConfigureAwait(false))
            {
                Cancel();
                return (null, null, null);
            }

            var response = CefResponse.Create();
            GetResponseHeaders(response, out var responseLength, out var redirectUrl);
            if (!string.IsNullOrEmpty(redirectUrl)) return (response, new byte[0], redirectUrl);

            var body = new MemoryStream();
            while (responseLength < 0 || body.Length < responseLength)
            {
                callback.Reset();
                var chunk = new MemoryStream();
                var toRead = responseLength < 0 ? ReadBufferSize : (int) System.Math.Min(ReadBufferSize, responseLength - body.Length);
                if (!ReadResponse(chunk, toRead, out var bytesRead, callback)) break;
                if (bytesRead == 0 && !await callback.Completion.ConfigureAwait(false))
                {
                    Cancel();
                    return (null, null, null);
                }
                body.Write(chunk.GetBuffer(), 0, System.Math.Min(bytesRead, (int) chunk.Length));
            }
            return (response, body.ToArray(), null);
        }
    }
}
