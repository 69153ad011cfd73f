/*
 * Groups five loaders into one CEF resource handler, classifies request URLs, and turns MP4
 * responses into byte-range partial content. The loaders are exposed in a fixed order through
 * OrderedResourceHandlers. The descriptor and view-model setters fan out to them, and their
 * file-dialog streams are merged into FileDialogRequested. PostResponseProcessing slices the video
 * body to the requested range and sets the range headers.
 */
#region

using System;
using System.Linq;
using System.Reactive.Linq;
using Caliburn.Micro;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Cef.Interfaces;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF;
using JalleRio.Windows.Desktop.Utils.CEF.Factories;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using Xilium.CefGlue;

#endregion

namespace Lorvino.Pitch.Utils.Cef
{
    public class JsResourceHandler : BaseCefResourceHandler, IJsResourceHandler
    {
        private readonly IJsLorvinoLoader lorvinoLoader;
        private readonly IFontResourceLoader fontResourceLoader;
        private readonly IGeneratedResourceLoader generatedResourceLoader;
        private readonly IEditorServiceProviderDispatcher editorServiceProviderDispatcher;
        private readonly ICoeditResourceHandler coeditRequestHandler;

        public JsResourceHandler(
            IJsLorvinoLoader lorvinoLoader,
            IFontResourceLoader fontResourceLoader,
            IGeneratedResourceLoader generatedResourceLoader,
            IEditorServiceProviderDispatcher editorServiceProviderDispatcher,
            ICoeditResourceHandler coeditRequestHandler)
        {
            this.lorvinoLoader = lorvinoLoader;
            this.fontResourceLoader = fontResourceLoader;
            this.generatedResourceLoader = generatedResourceLoader;
            this.editorServiceProviderDispatcher = editorServiceProviderDispatcher;
            this.coeditRequestHandler = coeditRequestHandler;

            // Must run after the five fields are assigned, because OrderedResourceHandlers reads
            // them and OfType skips null entries, which would leave a loader's file-dialog events
            // out. Merge forwards events from each loader that implements
            // IObservable<FileDialogInformation>.
            fileDialogRequested = OrderedResourceHandlers.OfType<IObservable<FileDialogInformation>>().Merge();
        }

        private readonly IObservable<FileDialogInformation> fileDialogRequested;

        public override IObservable<FileDialogInformation> FileDialogRequested => fileDialogRequested;

        /// <summary>
        /// A new array is built on every read from the same five fields, in this order: fonts,
        /// Lorvino loader, service dispatcher, generated resources, coedit.
        /// </summary>
        protected override IResourceHandler[] OrderedResourceHandlers => new IResourceHandler[]
        {
            fontResourceLoader,
            LorvinoLoader,
            editorServiceProviderDispatcher,
            generatedResourceLoader,
            coeditRequestHandler
        };

        public IJsLorvinoLoader LorvinoLoader => lorvinoLoader;

        /// <summary>
        /// Passes null as descriptor and view model to every loader before the base disposes.
        /// </summary>
        public override void Dispose()
        {
            SetLorvinoDescriptor(null);
            SetEditorViewModel(null);
            base.Dispose();
        }

        public void SetOpeningMode(LorvinoOpeningMode openingMode)
        {
            lorvinoLoader.SetOpeningMode(openingMode);
        }

        public void SetLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor)
        {
            foreach (var resourceHandler in OrderedResourceHandlers)
            {
                resourceHandler.SetLorvinoDescriptor(lorvinoDescriptor);
            }
        }

        public void SetEditorViewModel(IPitchEditorViewModel editorViewModel)
        {
            // Only loaders that implement IResourceHandler<IPitchEditorViewModel> receive the view
            // model; Caliburn.Micro's Apply runs the setter on each.
            OrderedResourceHandlers.OfType<IResourceHandler<IPitchEditorViewModel>>().Apply(resourceHandler => resourceHandler.SetLorvinoViewModel(editorViewModel));
        }

        public bool IsFilteringRequest(CefRequest request)
        {
            // Lowercased once, so every prefix and substring test below is effectively
            // case-insensitive, and loaders also get the lowercased URL.
            var url = request.Url.ToLowerInvariant();

            // Checked first, so a desktop-service URL returns true even if a loader would also
            // accept it.
            if (url.StartsWith("https://js-desktop-service/"))
            {
                //this is a desktop service request
                return true;
            }

            //is any service handler matching the request?
            if (OrderedResourceHandlers.Any(x => x.IsUrlValidForOnlineOperation(url)) ||
                IsLorvinoBlobRequest(url) ||
                IsYoutubeRequest(url) ||
                IsConvertedMedia(url) ||
                IsSentryRequest(url) ||
                string.Equals(url, "http://i.giphy.com/3ornjP67cdGBC8V9rq.gif", StringComparison.OrdinalIgnoreCase))
            {
                // False for URLs a loader accepts for online operation, Lorvino blobs, YouTube,
                // converted media, Sentry or the one exact image URL; any other URL falls through
                // to true.
                return false;
            }

            return true;
        }

        private static bool IsLorvinoBlobRequest(string url)
        {
            return url.StartsWith("blob:") && url.Contains("slides.example");
        }

        private static bool IsYoutubeRequest(string url)
        {
            return url.Contains("youtube.com") 
                || url.Contains("googlevideo.com") 
                || url.Contains("ytimg.com");
        }

        private static bool IsSentryRequest(string url)
        {
            return url.Contains("app.getsentry.com");
        }

        private static bool IsConvertedMedia(string url)
        {
            return url.StartsWith("https://s3.amazonaws.com/0103.static.slides.example/converted") 
                || url.StartsWith("http://s3.amazonaws.com/0103.static.slides.example/converted");
        }

        protected override void PostResponseProcessing(CefRequest request, CefRequestResponse response)
        {
            MakeVideoResponseSeekable(request, response);
        }

        private void MakeVideoResponseSeekable(CefRequest request, CefRequestResponse response)
        {
            // Runs only for MP4 responses that have a body; every other response is left untouched
            // here.
            if (MimeType == "video/mp4" && ResponseData != null)
            {
                int startIndex = 0;
                int endIndex = ResponseData.Length - 1;

                if (request.GetHeadersAsDictionary().TryGetValue("Range", out string rangeValue))
                {
                    // Accepts bytes=N- and bytes=N-M. The lower bound is required, so bytes=-500
                    // does not match and the whole body is kept.
                    var match = System.Text.RegularExpressions.Regex.Match(rangeValue, @"bytes=(?<lower>\d+)-(?<upper>\d+)?");
                    if (match.Success)
                    {
                        startIndex = Convert.ToInt32(match.Groups["lower"].Value);
                        if (startIndex < 0)
                        {
                            startIndex = 0;
                        }

                        // An open-ended range such as bytes=100- keeps the last byte as the end; a
                        // larger upper bound is clamped to it.
                        if (!string.IsNullOrEmpty(match.Groups["upper"].Value))
                        {
                            endIndex = Convert.ToInt32(match.Groups["upper"].Value);
                            if (endIndex > ResponseData.Length - 1)
                            {
                                endIndex = ResponseData.Length - 1;
                            }
                        }

                        // Example: a 1000-byte body with bytes=100-199 gives a new 100-byte
                        // ResponseData copied from offset 100 of response.ResponseData, while
                        // bytes=0- changes nothing. The body is replaced only when the upper bound
                        // is above the lower.
                        if (startIndex != 0 || endIndex != ResponseData.Length - 1)
                        {
                            //we need to return partial content
                            if (endIndex > startIndex)
                            {
                                ResponseData = new byte[endIndex - startIndex + 1];
                                Buffer.BlockCopy(response.ResponseData, startIndex, ResponseData, 0, ResponseData.Length);
                            }
                        }
                    }
                }

                // Set to 206 whenever the MP4 branch runs, including when no Range header was sent
                // and the full body is returned.
                StatusCode = System.Net.HttpStatusCode.PartialContent;

                Headers["Accept-Ranges"] = "bytes";
                Headers["Content-Length"] = ResponseData.Length.ToString();
                // The total after the slash is the length of response.ResponseData; for the
                // example above this writes bytes 100-199/1000 with Content-Length 100.
                Headers["Content-Range"] = $"bytes {startIndex}-{endIndex}/{response.ResponseData.Length}";

            }
        }

        public CefResourceHandler Clone()
        {
            // The copy shares the same five loader instances and DisposeEvent, and its constructor
            // builds its own merged FileDialogRequested stream.
            return new JsResourceHandler(LorvinoLoader, fontResourceLoader, generatedResourceLoader, editorServiceProviderDispatcher, coeditRequestHandler)
            {
                DisposeEvent = this.DisposeEvent
            };
        }

        bool ICefResourceHandler.IsProcessing => this.IsProcessing;
        void ICefResourceHandler.SignalDisposeRequested() => this.SignalDisposeRequested();
    }
}
