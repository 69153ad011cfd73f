// Stand-in for Xilium.CefGlue's CefRequestHandler (CEF is not served here): the request handler base class.
namespace Xilium.CefGlue
{
    public abstract class CefRequestHandler
    {
        /// <summary>
        /// The handler that serves the request, or null to load it from the network.
        /// </summary>
        protected internal virtual CefResourceHandler GetResourceHandler(CefBrowser browser, CefFrame frame, CefRequest request)
        {
            return null;
        }
    }
}
