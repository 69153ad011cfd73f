// Stand-in for Xilium.CefGlue's CefBrowser (CEF is not served here): the stand-in renderer; it passes key presses to the client's keyboard handler.
using System;

namespace Xilium.CefGlue
{
    public sealed class CefBrowser
    {
        private readonly CefFrame mainFrame;

        internal CefBrowser(CefClient client)
        {
            Client = client;
            mainFrame = new CefFrame();
        }

        internal CefClient Client { get; }

        internal CefBrowserHost Host { get; set; }

        public CefBrowserHost GetHost() => Host;

        public CefFrame GetMainFrame() => mainFrame;

        public void Reload() => mainFrame.LoadUrl(mainFrame.Url);

        /// <summary>
        /// Stand-in only: a key press of the user; true when a keyboard handler consumed it.
        /// </summary>
        public bool SendKeyEvent(CefKeyEvent keyEvent)
        {
            var keyboardHandler = Client.GetKeyboardHandler();
            if (keyboardHandler == null) return false;
            return keyboardHandler.OnPreKeyEvent(this, keyEvent, IntPtr.Zero, out _) || keyboardHandler.OnKeyEvent(this, keyEvent, IntPtr.Zero);
        }
    }
}
