// Stand-in for Xilium.CefGlue's CefFrame (CEF is not served here): a frame of the stand-in browser; it runs no page and no script, and records the scripts it is given.
using System.Collections.Generic;

namespace Xilium.CefGlue
{
    public sealed class CefFrame
    {
        private readonly List<string> executedScripts = new List<string>();

        internal CefFrame(CefBrowser browser, bool isMain)
        {
            Browser = browser;
            IsMain = isMain;
        }

        public CefBrowser Browser { get; }

        public bool IsMain { get; }

        public string Name { get; set; } = string.Empty;

        public string Url { get; private set; } = string.Empty;

        /// <summary>Stand-in only: the scripts passed to ExecuteJavaScript, in order.</summary>
        public IReadOnlyList<string> ExecutedScripts
        {
            get { lock (executedScripts) return executedScripts.ToArray(); }
        }

        public void ExecuteJavaScript(string code, string url, int line)
        {
            lock (executedScripts) executedScripts.Add(code);
        }

        /// <summary>Navigates as the browser would report it: asks OnBeforeBrowse, then address change and load end (status 200).</summary>
        public void LoadUrl(string url)
        {
            var client = Browser.Client;
            var request = CefRequest.Create();
            request.Url = url;
            if (client.GetRequestHandler()?.OnBeforeBrowse(Browser, this, request, false, false) == true) return;
            Url = url;
            var loadHandler = client.GetLoadHandler();
            Browser.IsLoading = true;
            loadHandler?.OnLoadingStateChange(Browser, true, false, false);
            client.GetDisplayHandler()?.OnAddressChange(Browser, this, url);
            Browser.IsLoading = false;
            loadHandler?.OnLoadEnd(Browser, this, 200);
            loadHandler?.OnLoadingStateChange(Browser, false, false, false);
        }
    }
}
