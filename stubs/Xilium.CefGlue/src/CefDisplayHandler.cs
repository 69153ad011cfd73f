// Stand-in for Xilium.CefGlue's CefDisplayHandler (CEF is not served here): the display-change handler base class.
namespace Xilium.CefGlue
{
    public abstract class CefDisplayHandler
    {
        protected internal virtual void OnAddressChange(CefBrowser browser, CefFrame frame, string url)
        {
        }

        protected internal virtual void OnTitleChange(CefBrowser browser, string title)
        {
        }

        /// <summary>The page entered (true) or left (false) full-screen mode.</summary>
        protected internal virtual void OnFullscreenModeChange(CefBrowser browser, bool fullscreen)
        {
        }

        /// <summary>A console message of the page; true keeps it from the log.</summary>
        protected internal virtual bool OnConsoleMessage(CefBrowser browser, CefLogSeverity level, string message, string source, int line)
        {
            return false;
        }
    }
}
