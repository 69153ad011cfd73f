/*
 * Maps URLs matching a pattern to an asynchronous function of the request and the matched groups;
 * the task it returns is the answer.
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
    /// Answers the matching URLs asynchronously with a function of the request and the matched groups.
    /// </summary>
    public class RegexUrlTaskMapping : UrlMappingBase
    {
        private readonly Func<CefRequest, string[], Task<CefRequestResponse>> task;

        public RegexUrlTaskMapping(string urlPattern, Func<CefRequest, string[], Task<CefRequestResponse>> task)
            : base(urlPattern)
        {
            this.task = task;
        }

        protected override Task<CefRequestResponse> CreateResponseAsync(CefRequest request, string[] matchedGroups,
            ICefRequestResponseFactory cefRequestResponseFactory)
        {
            // The function's task is passed through unchanged, so its fault or result reaches
            // whoever awaits it; a synchronous throw leaves this method at once.
            return task(request, matchedGroups);
        }
    }
}
