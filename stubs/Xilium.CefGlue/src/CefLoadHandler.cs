// Stand-in for Xilium.CefGlue's CefLoadHandler (CEF is not served here): the page-load handler base class.
namespace Xilium.CefGlue
{
    public abstract class CefLoadHandler
    {
        protected internal virtual void OnLoadingStateChange(CefBrowser browser, bool isLoading, bool canGoBack, bool canGoForward)
        {
        }

        protected internal virtual void OnLoadEnd(CefBrowser browser, CefFrame frame, int httpStatusCode)
        {
        }
    }
}
