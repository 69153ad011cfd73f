using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
using Lorvino.Pitch.Utils.Cef.Interfaces;

namespace Lorvino.Pitch.Utils.Cef
{
    /// <summary>
    /// Serves the editor window's page and its scripts, fonts, libraries and CSS from the local
    /// editor files, in place of the network URLs that request them. The opening mode picks the
    /// page: the player for showing a presentation, the editor for everything else.
    /// </summary>
    public class JsLorvinoLoader : BaseResourceLoaderWithUrlMapping, IJsLorvinoLoader
    {
        private const string JsEditorHtmlPath = @"editor\pitch-editor.html";
        private const string JsPlayerHtmlPath = @"editor\pitch-player.html";
        private const string JsEditorFontsPath = @"editor\fonts\";
        private const string JsEditorLibsPath = @"editor\lib\";
        private const string JsEditorCssPath = @"editor\css\";

        private readonly IFileManager fileManager;
        private LorvinoOpeningMode openingMode;

        public JsLorvinoLoader(ICefRequestResponseFactory cefRequestResponseFactory, IFileManager fileManager)
            : base(cefRequestResponseFactory)
        {
            this.fileManager = fileManager;
        }

        public void SetOpeningMode(LorvinoOpeningMode openingMode)
        {
            this.openingMode = openingMode;
        }

        /// <summary>
        /// The page mapping comes first; the asset patterns are the presenter page's, as both
        /// pages share the editor's files.
        /// </summary>
        protected override UrlMappingBase[] CreateOrderedUrlMappings()
        {
            return new UrlMappingBase[]
            {
                new RegexUrlActionMapping(@"^https:\/\/lorvino\.com\/p\/([^\/]+)\/(edit|view)([\/]+)?(\?.*)?$", (_, __) => LoadEditorPage()),
                new RegexUrlResourceMapping(@"\/\/cdn-a\.lorvino\.com\/client-js\/([^\/]+\.js)$", PresenterViewLoader.JsEditorAssetsPath + "{0}"),
                new RegexUrlResourceMapping(@"https:\/\/cdn-a.lorvino.com\/assets\/common\/fonts\/([^\/]+)$", JsEditorFontsPath + "{0}"),
                new RegexUrlResourceMapping(@"\/\/cdn-a.lorvino.com\/client-js\/lib\/([^\?]+)(?:\?.+)?$", JsEditorLibsPath + "{0}"),
                new RegexUrlResourceMapping(@"\/\/cdn-a.lorvino.com\/client-js\/css\/([^\?]+)(?:\?.+)?$", JsEditorCssPath + "{0}"),
                new RegexUrlResourceMapping(@"\/\/cdn-a.lorvino.com\/client-js\/resources\/([^\?]+)(?:\?.+)?$", PresenterViewLoader.JsEditorResourcesPath + "{0}"),
            };
        }

        private CefRequestResponse LoadEditorPage()
        {
            return fileManager.ReadTextFile(IsShowingMode(openingMode) ? JsPlayerHtmlPath : JsEditorHtmlPath).ToResponse();
        }

        private static bool IsShowingMode(LorvinoOpeningMode mode)
        {
            switch (mode)
            {
                case LorvinoOpeningMode.Preview:
                case LorvinoOpeningMode.Present:
                case LorvinoOpeningMode.PresentAndLorvinoEntranceAnimAllowed:
                case LorvinoOpeningMode.Presentation:
                case LorvinoOpeningMode.Live:
                    return true;
                default:
                    return false;
            }
        }
    }
}
