// Stand-in for Xilium.CefGlue's CefDisplayHandler (CEF is not served here): the display-change handler base class.
namespace Xilium.CefGlue
{
    public abstract class CefDisplayHandler
    {
        /// <summary>
        /// The page entered (true) or left (false) full-screen mode.
        /// </summary>
        protected internal virtual void OnFullscreenModeChange(CefBrowser browser, bool fullscreen)
        {
        }
    }
}
