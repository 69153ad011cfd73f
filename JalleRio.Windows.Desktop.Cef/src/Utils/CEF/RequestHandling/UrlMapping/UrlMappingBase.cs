using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping
{
    /// <summary>
    /// Ties the URLs matching a pattern (case-insensitive) to the way they are answered.
    /// </summary>
    public abstract class UrlMappingBase
    {
        private readonly Regex urlRegex;

        protected UrlMappingBase(string urlPattern)
        {
            urlRegex = new Regex(urlPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        }

        public bool IsMatch(string url)
        {
            return url != null && urlRegex.IsMatch(url);
        }

        /// <summary>
        /// The values of the pattern's groups (the whole match left out), or null when the URL does not match.
        /// </summary>
        protected string[] GetMatchedGroups(string url)
        {
            var match = url == null ? Match.Empty : urlRegex.Match(url);
            return match.Success ? match.Groups.Cast<Group>().Skip(1).Select(group => group.Value).ToArray() : null;
        }

        public Task<CefRequestResponse> GetResponseAsync(CefRequest request, ICefRequestResponseFactory cefRequestResponseFactory)
        {
            return CreateResponseAsync(request, GetMatchedGroups(request.Url), cefRequestResponseFactory);
        }

        protected abstract Task<CefRequestResponse> CreateResponseAsync(CefRequest request, string[] matchedGroups,
            ICefRequestResponseFactory cefRequestResponseFactory);
    }
}
