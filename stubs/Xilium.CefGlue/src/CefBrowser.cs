// Stand-in for Xilium.CefGlue's CefBrowser (CEF is not served here): the stand-in renderer; it serves requests through the client's handlers and lets tests raise the browser's events.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Xilium.CefGlue
{
    public sealed class CefBrowser
    {
        private static int lastIdentifier;
        private readonly CefFrame mainFrame;

        internal CefBrowser(CefClient client)
        {
            Client = client;
            Identifier = Interlocked.Increment(ref lastIdentifier);
            mainFrame = new CefFrame(this, true);
        }

        internal CefClient Client { get; }

        internal CefBrowserHost Host { get; set; }

        public int Identifier { get; }

        public bool IsLoading { get; internal set; }

        public bool IsClosed { get; internal set; }

        public bool CanGoBack => false;

        public bool CanGoForward => false;

        public CefBrowserHost GetHost() => Host;

        public CefFrame GetMainFrame() => mainFrame;

        public void Reload() => mainFrame.LoadUrl(mainFrame.Url);

        /// <summary>
        /// Stand-in only: a request of the page (e.g. a script's fetch). It is served by the resource handler the client's request
        /// handler gives; the result is all null when none is given (the stand-in has no network).
        /// </summary>
        public Task<(CefResponse Response, byte[] Body, string RedirectUrl)> SendRequestAsync(CefRequest request)
        {
            var resourceHandler = Client.GetRequestHandler()?.GetResourceHandler(this, mainFrame, request);
            return resourceHandler != null
                ? resourceHandler.ServeAsync(request)
                : Task.FromResult<(CefResponse, byte[], string)>((null, null, null));
        }

        /// <summary>Stand-in only: a key press of the user; true when a keyboard handler consumed it.</summary>
        public bool SendKeyEvent(CefKeyEvent keyEvent)
        {
            var keyboardHandler = Client.GetKeyboardHandler();
            if (keyboardHandler == null) return false;
            return keyboardHandler.OnPreKeyEvent(this, keyEvent, IntPtr.Zero, out _) || keyboardHandler.OnKeyEvent(this, keyEvent, IntPtr.Zero);
        }

        /// <summary>Stand-in only: the user asks for a context menu; returns the items left to show.</summary>
        public CefMenuModel ShowContextMenu(CefContextMenuParams state, CefMenuModel model)
        {
            Client.GetContextMenuHandler()?.OnBeforeContextMenu(this, mainFrame, state, model);
            return model;
        }

        /// <summary>Stand-in only: the page enters or leaves full screen.</summary>
        public void ChangeFullscreenMode(bool fullscreen) => Client.GetDisplayHandler()?.OnFullscreenModeChange(this, fullscreen);

        /// <summary>Stand-in only: the page opens a popup; true when the life-span handler blocked it.</summary>
        public bool OpenPopup(string targetUrl, bool userGesture = true)
        {
            var client = Client;
            var noJavascriptAccess = false;
            var lifeSpanHandler = Client.GetLifeSpanHandler();
            return lifeSpanHandler != null && lifeSpanHandler.OnBeforePopup(this, mainFrame, targetUrl, string.Empty,
                CefWindowOpenDisposition.NewPopup, userGesture, new CefPopupFeatures(), CefWindowInfo.Create(), ref client,
                new CefBrowserSettings(), ref noJavascriptAccess);
        }
    }
}
