// Stand-in for Xilium.CefGlue's CefClient (CEF is not served here): hands the browser its handlers.
namespace Xilium.CefGlue
{
    public abstract class CefClient
    {
        protected internal virtual CefContextMenuHandler GetContextMenuHandler() => null;

        protected internal virtual CefDisplayHandler GetDisplayHandler() => null;

        protected internal virtual CefKeyboardHandler GetKeyboardHandler() => null;

        protected internal virtual CefLifeSpanHandler GetLifeSpanHandler() => null;

        protected internal virtual CefRequestHandler GetRequestHandler() => null;
    }
}
