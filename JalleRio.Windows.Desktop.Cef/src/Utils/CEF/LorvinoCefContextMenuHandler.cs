using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF
{
    /// <summary>
    /// Keeps the browser's own context menu items (back, reload, view source…) out of the program's pages.
    /// </summary>
    public class LorvinoCefContextMenuHandler : CefContextMenuHandler
    {
        private readonly bool removeDefaultItems;

        public LorvinoCefContextMenuHandler(bool removeDefaultItems)
        {
            this.removeDefaultItems = removeDefaultItems;
        }

        protected override void OnBeforeContextMenu(CefBrowser browser, CefFrame frame, CefContextMenuParams state, CefMenuModel model)
        {
            if (removeDefaultItems)
            {
                model.Clear();
            }
        }
    }
}
