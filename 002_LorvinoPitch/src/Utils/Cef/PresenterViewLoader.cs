/*
 * Serves the presenter page and its scripts, fonts, libraries and styles from local files under
 * the editor folder, by matching request URLs against ordered regex mappings. Only the presenter
 * page mapping runs code: it reads the local HTML file and turns its text into a CEF response. The
 * other mappings substitute the captured file name into a local path template. No URL is treated
 * as valid for online operation.
 */
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;

namespace Lorvino.Pitch.Utils.Cef
{
    public class PresenterViewLoader : BaseResourceLoaderWithUrlMapping, IPresenterViewLoader
    {
        /// <summary>
        /// These relative paths are templates where "{0}" in each mapping is replaced by the
        /// captured file name.
        /// </summary>
        public const string JsEditorAssetsPath = @"editor\";
        public const string JsEditorResourcesPath = @"editor\resources\";
        private const string JsPresenterHtmlPath = @"editor\pitch-presenterview.html";
        private const string JsEditorFontsPath = @"editor\fonts\";
        private const string JsEditorLibsPath = @"editor\lib\";
        private const string JsEditorCssPath = @"editor\css\";
        
        private readonly IBinaryDownloaderService binaryDownloaderService;
        private readonly IFileManager fileManager;

        public PresenterViewLoader(ICefRequestResponseFactory cefRequestResponseFactory,
            IBinaryDownloaderService binaryDownloaderService, IFileManager fileManager) : base(cefRequestResponseFactory)
        {
            this.binaryDownloaderService = binaryDownloaderService;
            this.fileManager = fileManager;
        }

        /// <summary>
        /// The mappings are ordered, and the presenter page mapping comes first. The script pattern
        /// takes only a flat *.js file name, while the lib and css patterns drop any query string.
        /// For example, //cdn-a.lorvino.com/client-js/lib/x.js?v=1 maps to editor\lib\x.js.
        /// </summary>
        protected override UrlMappingBase[] CreateOrderedUrlMappings()
        {
            return new UrlMappingBase[]
            {
                new RegexUrlActionMapping(@"^https:\/\/lorvino\.com\/p\/([^\/]+)\/present([\/]+)?$", (_, __) => LoadPresenterView()),
                new RegexUrlResourceMapping(@"\/\/cdn-a\.lorvino\.com\/client-js\/([^\/]+\.js)$", JsEditorAssetsPath + "{0}"),
                new RegexUrlResourceMapping(@"https:\/\/cdn-a.lorvino.com\/assets\/common\/fonts\/([^\/]+)$", JsEditorFontsPath + "{0}"),
                new RegexUrlResourceMapping(@"\/\/cdn-a.lorvino.com\/client-js\/lib\/([^\?]+)(?:\?.+)?$", JsEditorLibsPath + "{0}"),
                new RegexUrlResourceMapping(@"\/\/cdn-a.lorvino.com\/client-js\/css\/([^\?]+)(?:\?.+)?$", JsEditorCssPath + "{0}"),
            };
        }

        public override bool IsUrlValidForOnlineOperation(string url)
        {
            // Returns false for every URL, so in PresenterViewResourceHandler.IsFilteringRequest
            // the filtering decision depends only on whether this loader processes the request.
            return false;
        }

        private CefRequestResponse LoadPresenterView()
        {
            // Reads the page text from the relative editor path each time it is requested, and
            // wraps that text in a response through ToResponse.
            return fileManager.ReadTextFile(JsPresenterHtmlPath).ToResponse();
        }
    }
}
