/*
 * Answers one browser request through CEF's resource-handler sequence. ProcessRequest starts
 * loading the answer off the calling thread and returns at once, then resumes the browser through
 * its callback when loading ends. GetResponseHeaders then reports the status, mime type, headers
 * and length, and ReadResponse copies ResponseData out in chunks. The DisposeEvent, which clones
 * share, is checked at each of these steps so a departing browser stops its requests.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling
{
    /// <summary>
    /// Answers one browser request: the first of the ordered resource handlers that processes it gives the
    /// <see cref="CefRequestResponse"/> (404 when none does), which is turned into the browser's response.
    /// </summary>
    public abstract class BaseCefResourceHandler : CefResourceHandler, IDisposable
    {
        /// <summary>
        /// Written by the task-pool continuation and by the browser's calls, and read through
        /// IsProcessing; volatile makes each write visible across those threads.
        /// </summary>
        private volatile bool isProcessing;
        /// <summary>
        /// Offset in ResponseData of the next byte ReadResponse hands out.
        /// </summary>
        private int readPosition;

        /// <summary>
        /// Set when the browser goes away; shared by a handler and its clones.
        /// </summary>
        public ManualResetEventSlim DisposeEvent { get; set; } = new ManualResetEventSlim(false);

        public abstract IObservable<FileDialogInformation> FileDialogRequested { get; }

        protected abstract IResourceHandler[] OrderedResourceHandlers { get; }

        protected HttpStatusCode StatusCode { get; set; } = HttpStatusCode.OK;

        protected string MimeType { get; set; }

        protected IDictionary<string, string> Headers { get; private set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        protected byte[] ResponseData { get; set; }

        protected bool IsProcessing => isProcessing;

        protected void SignalDisposeRequested()
        {
            DisposeEvent.Set();
        }

        /// <summary>
        /// Takes the answer to the request into StatusCode, MimeType (from the URL when the answer has
        /// none), Headers and ResponseData, then lets PostResponseProcessing change them.
        /// </summary>
        protected async Task LoadResponseAsync(CefRequest request)
        {
            // The array order sets precedence: the first non-null handler that claims the request
            // answers it, and later handlers are never asked.
            var resourceHandler = OrderedResourceHandlers.FirstOrDefault(handler => handler != null && handler.IsProcessingRequest(request));
            var response = resourceHandler == null ? null : await resourceHandler.GetResponseAsync(request);
            // Both "no handler" and "handler answered null" become an empty 404 whose MimeType is
            // null, so the mime type then comes from the URL.
            response = response ?? new byte[0].ToResponse(new CefRequestResponseDetails { StatusCode = HttpStatusCode.NotFound });

            StatusCode = response.StatusCode;
            MimeType = response.MimeType ?? MimeMappings.GetMimeType(request.Url);
            // Copied into a new case-insensitive dictionary, so later changes to Headers leave the
            // response's own dictionary untouched.
            Headers = new Dictionary<string, string>(response.Headers, StringComparer.OrdinalIgnoreCase);
            ResponseData = response.ResponseData;
            // Runs last, so an override sees the final values and can still change them before the
            // headers are sent.
            PostResponseProcessing(request, response);
        }

        protected virtual void PostResponseProcessing(CefRequest request, CefRequestResponse response)
        {
        }

        protected override bool ProcessRequest(CefRequest request, CefCallback callback)
        {
            if (DisposeEvent.IsSet)
            {
                // Returning false declines the request once disposal has been signalled.
                return false;
            }

            isProcessing = true;
            // Reset so reading starts from the first byte of the new body.
            readPosition = 0;
            // Not awaited: the method returns true at once, and the continuation on the thread
            // pool later resumes or cancels the browser.
            LoadResponseAsync(request).ContinueWith(task =>
            {
                // Any exception in the load, including one from PostResponseProcessing, becomes a
                // 500 with an empty body; Headers keep whatever the load had set.
                if (task.IsFaulted)
                {
                    StatusCode = HttpStatusCode.InternalServerError;
                    MimeType = "text/plain";
                    ResponseData = null;
                }

                // Disposal during the load cancels the request instead of continuing it.
                if (DisposeEvent.IsSet)
                {
                    isProcessing = false;
                    callback.Cancel();
                }
                else
                {
                    callback.Continue();
                }
            }, TaskScheduler.Default);
            return true;
        }

        protected override void GetResponseHeaders(CefResponse response, out long responseLength, out string redirectUrl)
        {
            response.Status = (int) StatusCode;
            // The status text is the enum name, for example "NotFound" for 404.
            response.StatusText = StatusCode.ToString();
            response.MimeType = MimeType;
            var headerMap = new NameValueCollection();
            foreach (var header in Headers)
            {
                headerMap[header.Key] = header.Value;
            }

            response.SetHeaderMap(headerMap);
            // A null body gives length 0.
            responseLength = ResponseData?.Length ?? 0;
            redirectUrl = null;
        }

        protected override bool ReadResponse(Stream response, int bytesToRead, out int bytesRead, CefCallback callback)
        {
            // Example: a 10000-byte body read 4096 at a time gives 4096, 4096 and 1808, after
            // which remaining is 0 and false ends the response.
            var remaining = (ResponseData?.Length ?? 0) - readPosition;
            if (remaining <= 0 || DisposeEvent.IsSet)
            {
                bytesRead = 0;
                isProcessing = false;
                return false;
            }

            bytesRead = Math.Min(bytesToRead, remaining);
            response.Write(ResponseData, readPosition, bytesRead);
            readPosition += bytesRead;
            return true;
        }

        protected override void Cancel()
        {
            // Only clears the flag; a load still running will call its callback when it finishes.
            isProcessing = false;
        }

        /// <summary>
        /// Stops the requests in progress of this handler and its clones.
        /// </summary>
        public virtual void Dispose()
        {
            // Setting the shared event also stops this handler's clones.
            SignalDisposeRequested();
            isProcessing = false;
        }
    }
}
