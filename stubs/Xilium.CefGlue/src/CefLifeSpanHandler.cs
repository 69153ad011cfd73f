// Stand-in for Xilium.CefGlue's CefLifeSpanHandler (CEF is not served here): the browser life-span handler base class.
namespace Xilium.CefGlue
{
    public abstract class CefLifeSpanHandler
    {
        /// <summary>
        /// A page asks for a popup; true blocks it.
        /// </summary>
        protected internal virtual bool OnBeforePopup(CefBrowser browser, CefFrame frame, string targetUrl, string targetFrameName,
            CefWindowOpenDisposition targetDisposition, bool userGesture, CefPopupFeatures popupFeatures, CefWindowInfo windowInfo,
            ref CefClient client, CefBrowserSettings settings, ref bool noJavascriptAccess)
        {
            return false;
        }

        protected internal virtual void OnAfterCreated(CefBrowser browser)
        {
        }
    }
}
