// Stand-in for Xilium.CefGlue.WindowsForms' CefWebBrowser (CEF is not served here): a WinForms control that hosts a stand-in browser.
using System;
using System.Windows.Forms;

namespace Xilium.CefGlue.WindowsForms
{
    public class CefWebBrowser : Control
    {
        public CefWebBrowser()
        {
            StartUrl = "about:blank";
        }

        public string StartUrl { get; set; }

        public CefBrowser Browser { get; private set; }

        /// <summary>
        /// The client whose handlers the browser uses; override to give other handlers.
        /// </summary>
        protected virtual CefWebClient CreateWebClient() => new CefWebClient(this);

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (DesignMode) return;
            CefBrowserHost.CreateBrowser(CreateWebClient(), StartUrl);
        }

        protected internal virtual void OnBrowserAfterCreated(CefBrowser browser)
        {
            Browser = browser;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Browser = null;
            }
            base.Dispose(disposing);
        }
    }
}
