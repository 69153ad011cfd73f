/*
 * Wires the browser engine's callbacks to overridable methods on the control. CreateWebClient
 * supplies a private client that returns the injected request and context menu handlers plus three
 * nested handlers, each holding the control. Key events reach HandleRawKeyDownEvent before the
 * page and HandleKeyDownEvent after it, and full screen changes reach HandleFullscreen. Popups
 * open only when IsOnlineUrlAvailableForPopup allows them; otherwise they go to the system's
 * default handler. File dialog requests from the request handler are shown on the UI thread, and
 * the selection is handed back to the request.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Windows.Input;
using Caliburn.Micro;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using Xilium.CefGlue;
using Xilium.CefGlue.WindowsForms;

namespace JalleRio.Windows.Desktop.Utils.CEF
{
    /// <summary>
    /// The browser control of the program's windows: its requests go through the given request handler,
    /// its keys, full screen changes and popups through the overridable handlers below, and the file
    /// dialogs its page asks for are shown here.
    /// </summary>
    public class LorvinoCefWebBrowser : CefWebBrowser
    {
        private readonly ICefRequestHandler requestHandler;
        private readonly ICefToNativeMessageProcessor cefToNativeMessageProcessor;
        private readonly IDiagnosticsLoggingHelper diagnosticsLoggingHelper;
        private readonly IDialogDisplayer dialogDisplayer;
        private readonly CefContextMenuHandler cefContextMenuHandler;
        /// <summary>
        /// Held so Dispose can stop dialogs being shown for a browser that is gone. It is null when
        /// the handler or its stream is null.
        /// </summary>
        private readonly IDisposable fileDialogSubscription;

        public LorvinoCefWebBrowser(ICefRequestHandler requestHandler, ICefToNativeMessageProcessor cefToNativeMessageProcessor,
            IDiagnosticsLoggingHelper diagnosticsLoggingHelper, IDialogDisplayer dialogDisplayer,
            CefContextMenuHandler cefContextMenuHandler, WindowId windowId)
        {
            this.requestHandler = requestHandler;
            this.cefToNativeMessageProcessor = cefToNativeMessageProcessor;
            this.diagnosticsLoggingHelper = diagnosticsLoggingHelper;
            this.dialogDisplayer = dialogDisplayer;
            this.cefContextMenuHandler = cefContextMenuHandler;
            WindowId = windowId;
            // Both the handler and its stream are checked for null, so a browser without a request
            // handler shows no file dialogs. BeginOnUIThread queues the dialog without blocking
            // the notifying thread.
            fileDialogSubscription = requestHandler?.FileDialogRequested?.Subscribe(
                fileDialogInformation => Execute.BeginOnUIThread(() => ShowFileDialog(fileDialogInformation)));
        }

        public WindowId WindowId { get; }

        public void ExecuteJavaScript(string javascript)
        {
            // Does nothing while Browser is null, that is, before the native browser is created.
            // The empty script URL only labels error reports.
            Browser?.GetMainFrame().ExecuteJavaScript(javascript, string.Empty, 0);
        }

        public void SetFocus()
        {
            Browser?.GetHost().SetFocus(true);
        }

        /// <summary>
        /// Sends a key press (down and up) to the page.
        /// </summary>
        public void SendKey(Keys keyCode)
        {
            // Sends RawKeyDown then KeyUp with only the Windows key code, so no character event is
            // produced and no modifiers are sent. For example, Keys.Escape sends code 27 in both
            // events.
            Browser?.SendKeyEvent(new CefKeyEvent { EventType = CefKeyEventType.RawKeyDown, WindowsKeyCode = (int) keyCode });
            Browser?.SendKeyEvent(new CefKeyEvent { EventType = CefKeyEventType.KeyUp, WindowsKeyCode = (int) keyCode });
        }

        /// <summary>
        /// A key pressed in the page, before the page sees it; true keeps it from the page. Debug keys
        /// go to HandleDebugRawKeyDownEvent while a debugger is attached.
        /// </summary>
        protected virtual bool HandleRawKeyDownEvent(Key key, ModifierKeys modifier)
        {
            // F5 and F12 are swallowed only while a debugger is attached; otherwise every key
            // reaches the page. F12 is kept from the page here, but this class does nothing with
            // it unless an override of HandleDebugRawKeyDownEvent does.
            if (Debugger.IsAttached && (key == Key.F5 || key == Key.F12))
            {
                HandleDebugRawKeyDownEvent(key);
                return true;
            }

            return false;
        }

        /// <summary>
        /// F5 reloads the page.
        /// </summary>
        protected virtual void HandleDebugRawKeyDownEvent(Key key)
        {
            if (key == Key.F5)
            {
                Browser?.Reload();
            }
        }

        /// <summary>
        /// A key the page did not handle; true when the program handled it.
        /// </summary>
        public virtual bool HandleKeyDownEvent(Key key, CefEventFlags modifiers)
        {
            return false;
        }

        /// <summary>
        /// The page entered or left full screen.
        /// </summary>
        public virtual void HandleFullscreen(bool fullscreen)
        {
        }

        /// <summary>
        /// True lets a popup with this URL open in a browser window; otherwise it opens in the system's browser.
        /// </summary>
        public virtual bool IsOnlineUrlAvailableForPopup(string url)
        {
            return false;
        }

        protected override CefWebClient CreateWebClient()
        {
            return new WebClient(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                fileDialogSubscription?.Dispose();
            }

            base.Dispose(disposing);
        }

        private void ShowFileDialog(FileDialogInformation fileDialogInformation)
        {
            // Multiselect is always on, and a null filter becomes empty, which lists all files.
            using (var dialog = new OpenFileDialog { Filter = fileDialogInformation.Filter ?? string.Empty, Multiselect = true })
            {
                // Showing the dialog with this control as owner makes it modal to its window.
                // Cancelling hands back null instead of an empty array.
                fileDialogInformation.SetSelectedFiles(dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileNames : null);
            }
        }

        private void OpenInSystemBrowser(string url)
        {
            try
            {
                // Process.Start with a URL opens it with the system's default handler. Any failure
                // is only logged, so a popup that cannot open is dropped.
                Process.Start(url);
            }
            catch (Exception exception)
            {
                diagnosticsLoggingHelper?.LogException(exception);
            }
        }

        /// <summary>
        /// Only Shift, Control and Alt are translated; any other engine flags are dropped. For
        /// example, ShiftDown|ControlDown gives Shift|Control.
        /// </summary>
        private static ModifierKeys ToModifierKeys(CefEventFlags flags)
        {
            var modifiers = System.Windows.Input.ModifierKeys.None;
            if (flags.HasFlag(CefEventFlags.ShiftDown)) modifiers |= System.Windows.Input.ModifierKeys.Shift;
            if (flags.HasFlag(CefEventFlags.ControlDown)) modifiers |= System.Windows.Input.ModifierKeys.Control;
            if (flags.HasFlag(CefEventFlags.AltDown)) modifiers |= System.Windows.Input.ModifierKeys.Alt;
            return modifiers;
        }

        /// <summary>
        /// Engine client for one browser control. Each handler getter returns an object created
        /// once in the constructor, so the engine always gets the same instances.
        /// </summary>
        private sealed class WebClient : CefWebClient
        {
            private readonly LorvinoCefWebBrowser browser;
            private readonly KeyboardHandler keyboardHandler;
            private readonly DisplayHandler displayHandler;
            private readonly LifeSpanHandler lifeSpanHandler;

            public WebClient(LorvinoCefWebBrowser browser) : base(browser)
            {
                this.browser = browser;
                keyboardHandler = new KeyboardHandler(browser);
                displayHandler = new DisplayHandler(browser);
                lifeSpanHandler = new LifeSpanHandler(browser);
            }

            /// <summary>
            /// The cast yields null when the injected request handler is not an engine
            /// CefRequestHandler.
            /// </summary>
            protected override CefRequestHandler GetRequestHandler() => browser.requestHandler as CefRequestHandler;

            protected override CefContextMenuHandler GetContextMenuHandler() => browser.cefContextMenuHandler;

            protected override CefKeyboardHandler GetKeyboardHandler() => keyboardHandler;

            protected override CefDisplayHandler GetDisplayHandler() => displayHandler;

            protected override CefLifeSpanHandler GetLifeSpanHandler() => lifeSpanHandler;
        }

        private sealed class KeyboardHandler : CefKeyboardHandler
        {
            private readonly LorvinoCefWebBrowser browser;

            public KeyboardHandler(LorvinoCefWebBrowser browser) => this.browser = browser;

            protected override bool OnPreKeyEvent(CefBrowser cefBrowser, CefKeyEvent keyEvent, IntPtr os_event, out bool isKeyboardShortcut)
            {
                // Never marks a key as a shortcut. Only RawKeyDown events are offered, and
                // returning true keeps the key from the page.
                isKeyboardShortcut = false;
                return keyEvent.EventType == CefKeyEventType.RawKeyDown
                       && browser.HandleRawKeyDownEvent(KeyInterop.KeyFromVirtualKey(keyEvent.WindowsKeyCode), ToModifierKeys(keyEvent.Modifiers));
            }

            protected override bool OnKeyEvent(CefBrowser cefBrowser, CefKeyEvent keyEvent, IntPtr osEvent)
            {
                // Key-down events the page left unhandled go to HandleKeyDownEvent, with the
                // engine's modifier flags passed on unconverted.
                return (keyEvent.EventType == CefKeyEventType.RawKeyDown || keyEvent.EventType == CefKeyEventType.KeyDown)
                       && browser.HandleKeyDownEvent(KeyInterop.KeyFromVirtualKey(keyEvent.WindowsKeyCode), keyEvent.Modifiers);
            }
        }

        private sealed class DisplayHandler : CefDisplayHandler
        {
            private readonly LorvinoCefWebBrowser browser;

            public DisplayHandler(LorvinoCefWebBrowser browser) => this.browser = browser;

            protected override void OnFullscreenModeChange(CefBrowser cefBrowser, bool fullscreen) => browser.HandleFullscreen(fullscreen);
        }

        private sealed class LifeSpanHandler : CefWebLifeSpanHandler
        {
            private readonly LorvinoCefWebBrowser browser;

            public LifeSpanHandler(LorvinoCefWebBrowser browser) : base(browser) => this.browser = browser;

            protected override bool OnBeforePopup(CefBrowser cefBrowser, CefFrame frame, string targetUrl, string targetFrameName,
                CefWindowOpenDisposition targetDisposition, bool userGesture, CefPopupFeatures popupFeatures, CefWindowInfo windowInfo,
                ref CefClient client, CefBrowserSettings settings, ref bool noJavascriptAccess)
            {
                // Returning false lets the engine open the popup itself; returning true cancels it
                // after the URL is handed to the system's browser. With the base
                // IsOnlineUrlAvailableForPopup, every popup goes to the system's browser.
                if (browser.IsOnlineUrlAvailableForPopup(targetUrl))
                {
                    return false;
                }

                browser.OpenInSystemBrowser(targetUrl);
                return true;
            }
        }
    }
}
