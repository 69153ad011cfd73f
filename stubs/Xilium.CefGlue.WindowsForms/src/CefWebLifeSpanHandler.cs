// Stand-in for Xilium.CefGlue.WindowsForms' CefWebLifeSpanHandler (CEF is not served here): hands the created browser to its control.
namespace Xilium.CefGlue.WindowsForms
{
    public class CefWebLifeSpanHandler : CefLifeSpanHandler
    {
        private readonly CefWebBrowser core;

        public CefWebLifeSpanHandler(CefWebBrowser core)
        {
            this.core = core;
        }

        protected override void OnAfterCreated(CefBrowser browser)
        {
            base.OnAfterCreated(browser);
            core.OnBrowserAfterCreated(browser);
        }
    }
}
