// Stand-in for Xilium.CefGlue's CefBrowserHost (CEF is not served here): creates and closes the stand-in browsers.
using System;

namespace Xilium.CefGlue
{
    public sealed class CefBrowserHost
    {
        private readonly CefBrowser browser;
        private readonly IntPtr windowHandle;

        private CefBrowserHost(CefBrowser browser, IntPtr windowHandle)
        {
            this.browser = browser;
            this.windowHandle = windowHandle;
        }

        /// <summary>Creates a browser for the client, reports it to the client's life-span handler and navigates it to url.</summary>
        public static void CreateBrowser(CefWindowInfo windowInfo, CefClient client, CefBrowserSettings settings, string url)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            var browser = new CefBrowser(client);
            browser.Host = new CefBrowserHost(browser, windowInfo?.ParentHandle ?? IntPtr.Zero);
            client.GetLifeSpanHandler()?.OnAfterCreated(browser);
            if (!string.IsNullOrEmpty(url)) browser.GetMainFrame().LoadUrl(url);
        }

        public CefBrowser GetBrowser() => browser;

        public IntPtr GetWindowHandle() => windowHandle;

        public bool HasFocus { get; private set; }

        public void SetFocus(bool focus) => HasFocus = focus;

        /// <summary>Closes the browser unless the life-span handler's DoClose keeps it (and forceClose is false).</summary>
        public void CloseBrowser(bool forceClose = false)
        {
            if (browser.IsClosed) return;
            var lifeSpanHandler = browser.Client.GetLifeSpanHandler();
            if (lifeSpanHandler != null && lifeSpanHandler.DoClose(browser) && !forceClose) return;
            browser.IsClosed = true;
            lifeSpanHandler?.OnBeforeClose(browser);
        }
    }
}
