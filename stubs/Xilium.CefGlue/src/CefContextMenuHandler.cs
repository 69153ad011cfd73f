// Stand-in for Xilium.CefGlue's CefContextMenuHandler (CEF is not served here): the context-menu handler base class.
namespace Xilium.CefGlue
{
    public abstract class CefContextMenuHandler
    {
        /// <summary>
        /// Called before the menu is shown; clearing the model shows no menu.
        /// </summary>
        protected internal virtual void OnBeforeContextMenu(CefBrowser browser, CefFrame frame, CefContextMenuParams state, CefMenuModel model)
        {
        }
    }
}
