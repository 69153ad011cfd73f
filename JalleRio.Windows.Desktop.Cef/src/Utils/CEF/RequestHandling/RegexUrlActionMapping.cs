/*
 * Maps URLs matching a pattern to a synchronous function of the request and the pattern's matched
 * groups, whose result is handed back as an already completed task.
 */
using System;
using System.Threading.Tasks;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling
{
    /// <summary>
    /// Answers the matching URLs with a function of the request and the matched groups.
    /// </summary>
    public class RegexUrlActionMapping : UrlMappingBase
    {
        private readonly Func<CefRequest, string[], CefRequestResponse> action;

        public RegexUrlActionMapping(string urlPattern, Func<CefRequest, string[], CefRequestResponse> action)
            : base(urlPattern)
        {
            this.action = action;
        }

        protected override Task<CefRequestResponse> CreateResponseAsync(CefRequest request, string[] matchedGroups,
            ICefRequestResponseFactory cefRequestResponseFactory)
        {
            // The action runs on the calling thread; if it throws, the exception leaves this
            // method directly instead of being carried in a faulted task.
            return Task.FromResult(action(request, matchedGroups));
        }
    }
}
