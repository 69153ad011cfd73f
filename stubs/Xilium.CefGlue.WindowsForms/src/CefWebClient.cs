// Stand-in for Xilium.CefGlue.WindowsForms' CefWebClient (CEF is not served here): the default client of CefWebBrowser.
namespace Xilium.CefGlue.WindowsForms
{
    public class CefWebClient : CefClient
    {
        private readonly CefLifeSpanHandler lifeSpanHandler;

        public CefWebClient(CefWebBrowser core)
        {
            Core = core;
            lifeSpanHandler = new CefWebLifeSpanHandler(core);
        }

        protected CefWebBrowser Core { get; }

        protected override CefLifeSpanHandler GetLifeSpanHandler() => lifeSpanHandler;
    }
}
