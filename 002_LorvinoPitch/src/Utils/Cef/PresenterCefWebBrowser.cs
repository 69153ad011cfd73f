/*
 * Provides the browser control that hosts the presenter view. It suppresses the keyboard handling
 * of the base editor browser, switches full screen on its container window on the UI thread, and
 * accepts every URL for popups. The container window is supplied through the constructor and is
 * the only state the class adds.
 */
using Caliburn.Micro;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Desktop.Utils.CEF;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using System.Windows.Input;
using JalleRio.Windows.Desktop.Views;
using Xilium.CefGlue;

namespace Lorvino.Pitch.Utils.Cef
{
    /// <summary>
    /// The Cef web browser which is handling the presenter view
    /// </summary>
    public class PresenterCefWebBrowser : LorvinoCefWebBrowser
    {
        /// <summary>
        /// Full-screen requests are applied to this window, and a null window makes them a no-op.
        /// </summary>
        private readonly BrowserContainerWindow presenterWindow;

        public PresenterCefWebBrowser(ICefRequestHandler requestHandler,
            ICefToNativeMessageProcessor cefToNativeMessageProcessor, IDiagnosticsLoggingHelper diagnosticsLoggingHelper,
            IDialogDisplayer dialogDisplayer, BrowserContainerWindow presenterWindow, CefContextMenuHandler cefContextMenuHandler, WindowId windowId)
            : base(requestHandler, cefToNativeMessageProcessor, diagnosticsLoggingHelper, dialogDisplayer, cefContextMenuHandler, windowId)
        {
            this.presenterWindow = presenterWindow;
        }

        #region Keyboard handling disable

        /// <summary>
        /// Returning false for every key means the presenter browser does not take over any raw
        /// key-down shortcut here.
        /// </summary>
        protected override bool HandleRawKeyDownEvent(Key key, ModifierKeys modifier)
        {
            return false;
        }

        /// <summary>
        /// Left empty, so debug key combinations do nothing in the presenter browser.
        /// </summary>
        protected override void HandleDebugRawKeyDownEvent(Key key)
        {
        }

        #endregion

        public override void HandleFullscreen(bool fullscreen)
        {
            // The window calls are made on the UI thread, because a WPF window must be changed
            // from its dispatcher thread and this callback may arrive from another thread.
            Execute.OnUIThread(
                () =>
                {
                    if (fullscreen)
                    {
                        presenterWindow?.ShowInFullScreen();
                    }
                    else
                    {
                        presenterWindow?.ExitFullScreen();
                    }
                }
            );
        }

        public override bool HandleKeyDownEvent(Key key, CefEventFlags modifiers)
        {
            // Returns false for every key and modifier combination, so no key-down event is
            // handled here.
            return false;
        }

        public override bool IsOnlineUrlAvailableForPopup(string url)
        {
            // Returns true for any URL, so every popup request counts as having an online URL.
            return true;
        }
    }
}
