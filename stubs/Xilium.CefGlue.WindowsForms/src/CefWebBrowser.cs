// Stand-in for Xilium.CefGlue.WindowsForms' CefWebBrowser (CEF is not served here): a WinForms control that hosts a stand-in browser.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Xilium.CefGlue.WindowsForms
{
    public class CefWebBrowser : Control
    {
        public CefWebBrowser()
        {
            StartUrl = "about:blank";
        }

        [DefaultValue("about:blank")]
        public string StartUrl { get; set; }

        [Browsable(false)]
        public CefBrowser Browser { get; private set; }

        /// <summary>The client whose handlers the browser uses; override to give other handlers.</summary>
        protected virtual CefWebClient CreateWebClient() => new CefWebClient(this);

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (DesignMode) return;
            var windowInfo = CefWindowInfo.Create();
            windowInfo.SetAsChild(Handle, 0, 0, Width, Height);
            CefBrowserHost.CreateBrowser(windowInfo, CreateWebClient(), new CefBrowserSettings(), StartUrl);
        }

        protected internal virtual void OnBrowserAfterCreated(CefBrowser browser)
        {
            Browser = browser;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Browser != null)
            {
                Browser.GetHost().CloseBrowser(true);
                Browser = null;
            }
            base.Dispose(disposing);
        }
    }
}
