// Stand-in for Xilium.CefGlue's CefBrowserHost (CEF is not served here): creates the stand-in browsers.
using System;

namespace Xilium.CefGlue
{
    public sealed class CefBrowserHost
    {
        private CefBrowserHost()
        {
        }

        /// <summary>
        /// Creates a browser for the client, reports it to the client's life-span handler and
        /// navigates it to url.
        /// </summary>
        public static void CreateBrowser(CefClient client, string url)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            var browser = new CefBrowser(client);
            browser.Host = new CefBrowserHost();
            client.GetLifeSpanHandler()?.OnAfterCreated(browser);
            if (!string.IsNullOrEmpty(url)) browser.GetMainFrame().LoadUrl(url);
        }

        public void SetFocus(bool focus)
        {
            // The stand-in browser has no window to focus.
        }
    }
}
