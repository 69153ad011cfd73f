/*
 * Tests a resource loader assembled from an ordered list of URL mappings: a regex task mapping for
 * service calls, a regex action mapping for the presenter page, and two regex resource mappings
 * that place captured file names into relative paths passed to a response factory, which echoes
 * the path back. The first mapping whose pattern matches answers, and an unmatched URL yields
 * NotFound. A second test runs the loader through a resource handler to check status, MIME type
 * and body, and a third checks the request helpers for method, headers and query parsing.
 */
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using JalleRio.Windows.Desktop.Utils.CEF;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
using Xilium.CefGlue;
using Xunit;

namespace Lorvino.Tests.Desktop
{
    public class UrlMappingTests
    {
        // The editor's and the presenter's mappings, as the program declares them.
        private static readonly string ServicePattern = "^" + Regex.Escape("https://js-desktop-service/") + @"([^\/]+)\/([^\/]+)\/?(.*)$";
        /// <summary>
        /// The final group allows one or more slashes after present, or none, and the pattern ends
        /// there, so an edit URL falls through.
        /// </summary>
        private const string PresenterPattern = @"^https:\/\/lorvino\.com\/p\/([^\/]+)\/present([\/]+)?$";

        private class FileFactory : ICefRequestResponseFactory
        {
            /// <summary>
            /// Every factory response carries a readable body, so a test can see which mapping
            /// answered and which path it built.
            /// </summary>
            public CefRequestResponse CreateEmptyResponse() => new byte[0].ToResponse();
            public CefRequestResponse CreateEmptyJsonResponse() => "{}".ToResponse();
            public CefRequestResponse CreateFileResponse(string filePath) => ("file " + filePath).ToResponse();
        }

        private class Loader : BaseResourceLoaderWithUrlMapping
        {
            public Loader() : base(new FileFactory())
            {
            }

            protected override UrlMappingBase[] CreateOrderedUrlMappings() => new UrlMappingBase[]
            {
                new RegexUrlTaskMapping(ServicePattern, (request, groups) => Task.FromResult(string.Join("|", groups).ToResponse())),
                new RegexUrlActionMapping(PresenterPattern, (_, __) => "presenter page".ToResponse()),
                new RegexUrlResourceMapping(@"\/\/cdn-a\.lorvino\.com\/client-js\/([^\/]+\.js)$", @"editor\{0}"),
                new RegexUrlResourceMapping(@"\/\/cdn-a.lorvino.com\/client-js\/lib\/([^\?]+)(?:\?.+)?$", @"editor\lib\{0}"),
            };
        }

        /// <summary>
        /// The handler consults its loaders in array order.
        /// </summary>
        private class ResourceHandler : BaseCefResourceHandler
        {
            private readonly IResourceHandler[] handlers;

            public ResourceHandler(params IResourceHandler[] handlers) => this.handlers = handlers;

            public override System.IObservable<JalleRio.Windows.Core.Models.FileDialogInformation> FileDialogRequested => null;

            protected override IResourceHandler[] OrderedResourceHandlers => handlers;
        }

        private static CefRequest Get(string url) => new CefRequest { Url = url };

        /// <summary>
        /// Answer blocks on the loader's task and returns the body text for OK or else the status
        /// code's name, so every expectation below is a plain string.
        /// </summary>
        private static string Answer(IResourceHandler loader, string url)
        {
            var response = loader.GetResponseAsync(Get(url)).Result;
            return response.StatusCode == HttpStatusCode.OK ? Encoding.UTF8.GetString(response.ResponseData) : response.StatusCode.ToString();
        }

        [Fact]
        public void TheFirstMatchingMappingAnswersTheRequest()
        {
            var loader = new Loader();

            Assert.Equal("LorvinoProvider|saveLorvino|", Answer(loader, "https://js-desktop-service/LorvinoProvider/saveLorvino"));
            // The assertion shows the host matches regardless of case, and the third group keeps
            // the rest of the path together with the query.
            Assert.Equal("A|b|c/d?x=1", Answer(loader, "https://JS-DESKTOP-SERVICE/A/b/c/d?x=1"));
            Assert.Equal("presenter page", Answer(loader, "https://lorvino.com/p/abc123/present/"));
            Assert.Equal(@"file editor\main.js", Answer(loader, "https://cdn-a.lorvino.com/client-js/main.js"));
            Assert.Equal(@"file editor\lib\x.js", Answer(loader, "//cdn-a.lorvino.com/client-js/lib/x.js?v=1"));
            // No mapping matches an edit URL, so the loader answers NotFound.
            Assert.Equal("NotFound", Answer(loader, "https://lorvino.com/p/abc123/edit"));

            // IsProcessingRequest applies the same patterns without serving: a URL with one
            // service segment, or the client-js path on another host, is not claimed.
            Assert.False(loader.IsProcessingRequest(Get("https://js-desktop-service/OnlyService")));
            Assert.False(loader.IsProcessingRequest(Get("https://example.com/client-js/main.js")));
        }

        [Fact]
        public void TheResourceHandlerTurnsTheAnswerIntoTheBrowserResponse()
        {
            var handler = new ResourceHandler(new Loader());

            // An action mapping's answer reaches the browser as status 200 with a text/html MIME
            // type and the mapping's text as body.
            var page = handler.ServeAsync(Get("https://lorvino.com/p/1/present")).Result;
            Assert.Equal(200, page.Response.Status);
            Assert.Equal("text/html", page.Response.MimeType);
            Assert.Equal("presenter page", Encoding.UTF8.GetString(page.Body));

            // For an unclaimed URL the handler still answers, with 404, an empty body and a MIME
            // type matching the .png extension.
            var unknown = handler.ServeAsync(Get("https://lorvino.com/logo.png")).Result;
            Assert.Equal(404, unknown.Response.Status);
            Assert.Equal("image/png", unknown.Response.MimeType);
            Assert.Empty(unknown.Body);
        }

        [Fact]
        public void QueryValuesAndHeadersAreRead()
        {
            // The query mixes a percent-encoded space, a plus and a key with no value: both
            // encodings decode to spaces and the bare key maps to an empty string.
            var request = Get("https://js-desktop-service/S/m?a=1&text=a%20b+c&flag");
            // A lower-case method name still counts as GET.
            request.Method = "get";
            request.SetHeaderMap(new System.Collections.Specialized.NameValueCollection { { "Range", "bytes=0-9" } });

            Assert.True(request.IsGetRequest());
            // The header was set as Range but is found under its lower-case name.
            Assert.Equal("bytes=0-9", request.GetHeadersAsDictionary()["range"]);
            Assert.Equal(new Dictionary<string, string> { { "a", "1" }, { "text", "a b c" }, { "flag", "" } }, new QueryLoader().Query(request.Url));
        }

        /// <summary>
        /// Exposes the protected GetQueryValues so the parsing can be checked directly.
        /// </summary>
        private class QueryLoader : Loader
        {
            public Dictionary<string, string> Query(string url) => GetQueryValues(url);
        }
    }
}
