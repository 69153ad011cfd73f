/*
 * Maps URLs matching a pattern to a local file. The file path is built by filling the path format
 * with the URL's matched groups, and the file is read through the request-response factory.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling
{
    /// <summary>
    /// Answers the matching URLs with a local file: the path format's {0}, {1}… are the matched groups.
    /// </summary>
    public class RegexUrlResourceMapping : UrlMappingBase
    {
        private readonly string resourcePathFormat;

        public RegexUrlResourceMapping(string urlPattern, string resourcePathFormat)
            : base(urlPattern)
        {
            this.resourcePathFormat = resourcePathFormat;
        }

        private string GetResourcePath(string url)
        {
            var matchedGroups = GetMatchedGroups(url);
            // Group i fills {i}. Example: groups {"img", "a.png"} with the format "res\{0}\{1}"
            // give "res\img\a.png". A placeholder beyond the number of groups makes string.Format
            // throw.
            return matchedGroups == null ? null : string.Format(resourcePathFormat, (object[]) matchedGroups);
        }

        protected override Task<CefRequestResponse> CreateResponseAsync(CefRequest request, string[] matchedGroups,
            ICefRequestResponseFactory cefRequestResponseFactory)
        {
            // The path is rebuilt from the request URL's own match.
            return Task.FromResult(cefRequestResponseFactory.CreateFileResponse(GetResourcePath(request.Url)));
        }
    }
}
