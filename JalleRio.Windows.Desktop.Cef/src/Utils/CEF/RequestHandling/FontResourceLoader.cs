using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling
{
    /// <summary>
    /// Answers a request for a font file whose name is in the local fonts folder (where the font
    /// updater puts the presentation fonts) from that file; other requests are left to the next handler.
    /// </summary>
    public class FontResourceLoader : IFontResourceLoader
    {
        private static readonly string[] FontExtensions = { ".woff", ".woff2", ".ttf", ".otf", ".eot" };

        private readonly ILocalResourceManager localResourceManager;
        private readonly ICefRequestResponseFactory cefRequestResponseFactory;

        public FontResourceLoader(ILocalResourceManager localResourceManager, ICefRequestResponseFactory cefRequestResponseFactory)
        {
            this.localResourceManager = localResourceManager;
            this.cefRequestResponseFactory = cefRequestResponseFactory;
        }

        /// <summary>
        /// The fonts folder is the user's, the same for every presentation.
        /// </summary>
        public void SetLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor)
        {
        }

        public bool IsUrlValidForOnlineOperation(string url) => false;

        public bool IsProcessingRequest(CefRequest request) => GetFontPath(request?.Url) != null;

        public Task<CefRequestResponse> GetResponseAsync(CefRequest request)
        {
            return Task.FromResult(cefRequestResponseFactory.CreateFileResponse(GetFontPath(request.Url)));
        }

        private string GetFontPath(string url)
        {
            if (!Uri.TryCreate(url ?? string.Empty, UriKind.Absolute, out var uri))
            {
                return null;
            }

            var fileName = Uri.UnescapeDataString(uri.Segments.LastOrDefault() ?? string.Empty);
            if (!FontExtensions.Contains(Path.GetExtension(fileName).ToLowerInvariant()) || fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return null;
            }

            var path = Path.Combine(localResourceManager.GetFontsFolderPath(), fileName);
            return File.Exists(path) ? path : null;
        }
    }
}
