using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling
{
    /// <summary>
    /// Answers a font request (a URL whose path has a "fonts" folder) with the font of that file
    /// name from the downloaded fonts folder; a font not downloaded is left to the other handlers.
    /// </summary>
    public class FontResourceLoader : IFontResourceLoader
    {
        private static readonly Regex FontUrl = new Regex(@"^https?://[^?#]*/fonts/(?:[^?#]*/)?([^/?#]+)(?:[?#].*)?$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        private readonly ILocalResourceManager localResourceManager;
        private readonly ICefRequestResponseFactory cefRequestResponseFactory;
        private readonly IFileManager fileManager;

        public FontResourceLoader(ILocalResourceManager localResourceManager,
            ICefRequestResponseFactory cefRequestResponseFactory, IFileManager fileManager)
        {
            this.localResourceManager = localResourceManager;
            this.cefRequestResponseFactory = cefRequestResponseFactory;
            this.fileManager = fileManager;
        }

        /// <summary>
        /// The fonts are shared by every presentation, so the descriptor plays no part.
        /// </summary>
        public void SetLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor)
        {
        }

        public bool IsUrlValidForOnlineOperation(string url)
        {
            return false;
        }

        public bool IsProcessingRequest(CefRequest request)
        {
            return GetFontPath(request.Url) != null;
        }

        public Task<CefRequestResponse> GetResponseAsync(CefRequest request)
        {
            return Task.FromResult(cefRequestResponseFactory.CreateFileResponse(GetFontPath(request.Url)));
        }

        private string GetFontPath(string url)
        {
            var match = url == null ? Match.Empty : FontUrl.Match(url);
            if (!match.Success)
            {
                return null;
            }

            var path = Path.Combine(localResourceManager.GetFontsFolderPath(), System.Uri.UnescapeDataString(match.Groups[1].Value));
            return fileManager.FileExists(path) ? path : null;
        }
    }
}
