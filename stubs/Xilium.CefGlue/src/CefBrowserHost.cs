// Stand-in for Xilium.CefGlue's CefBrowserHost (CEF is not served here): creates and closes the stand-in browsers.
using System;

namespace Xilium.CefGlue
{
    public sealed class CefBrowserHost
    {
        private readonly CefBrowser browser;

        private CefBrowserHost(CefBrowser browser)
        {
            this.browser = browser;
        }

        /// <summary>Creates a browser for the client, reports it to the client's life-span handler and navigates it to url.</summary>
        public static void CreateBrowser(CefWindowInfo windowInfo, CefClient client, CefBrowserSettings settings, string url)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            var browser = new CefBrowser(client);
            browser.Host = new CefBrowserHost(browser);
            client.GetLifeSpanHandler()?.OnAfterCreated(browser);
            if (!string.IsNullOrEmpty(url)) browser.GetMainFrame().LoadUrl(url);
        }

        public bool HasFocus { get; private set; }

        public void SetFocus(bool focus) => HasFocus = focus;

        public void CloseBrowser(bool forceClose = false)
        {
            browser.IsClosed = true;
        }
    }
}
