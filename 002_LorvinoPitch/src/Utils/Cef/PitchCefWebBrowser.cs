using System.Windows.Input;
using Caliburn.Micro;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Desktop.Utils.CEF;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using Lorvino.Pitch.Views;
using Xilium.CefGlue;

namespace Lorvino.Pitch.Utils.Cef
{
    /// <summary>
    /// The browser of an editor window: the window's shortcuts are served before the page gets
    /// the key, and the page's full screen requests switch the window. Without a window (PDF
    /// export) it behaves as the base browser.
    /// </summary>
    public class PitchCefWebBrowser : LorvinoCefWebBrowser
    {
        private readonly PitchLorvinoWindow lorvinoWindow;

        public PitchCefWebBrowser(ICefRequestHandler requestHandler,
            ICefToNativeMessageProcessor cefToNativeMessageProcessor, IDiagnosticsLoggingHelper diagnosticsLoggingHelper,
            IDialogDisplayer dialogDisplayer, CefContextMenuHandler cefContextMenuHandler, WindowId windowId)
            : this(requestHandler, cefToNativeMessageProcessor, diagnosticsLoggingHelper, dialogDisplayer, null,
                cefContextMenuHandler, windowId)
        {
        }

        public PitchCefWebBrowser(ICefRequestHandler requestHandler,
            ICefToNativeMessageProcessor cefToNativeMessageProcessor, IDiagnosticsLoggingHelper diagnosticsLoggingHelper,
            IDialogDisplayer dialogDisplayer, PitchLorvinoWindow lorvinoWindow, CefContextMenuHandler cefContextMenuHandler,
            WindowId windowId)
            : base(requestHandler, cefToNativeMessageProcessor, diagnosticsLoggingHelper, dialogDisplayer, cefContextMenuHandler, windowId)
        {
            this.lorvinoWindow = lorvinoWindow;
        }

        /// <summary>
        /// A key bound to a command of the window (e.g. a menu shortcut) runs that command and is
        /// kept from the page.
        /// </summary>
        protected override bool HandleRawKeyDownEvent(Key key, ModifierKeys modifier)
        {
            if (lorvinoWindow != null && lorvinoWindow.HandleKeyDownFromPitchEditor(key, modifier))
            {
                return true;
            }

            return base.HandleRawKeyDownEvent(key, modifier);
        }

        public override void HandleFullscreen(bool fullscreen)
        {
            // CEF calls this off the UI thread; the window changes on it.
            Execute.OnUIThread(() =>
            {
                if (fullscreen)
                {
                    lorvinoWindow?.ShowInFullScreen();
                }
                else
                {
                    lorvinoWindow?.ExitFullScreen();
                }
            });
        }
    }
}
