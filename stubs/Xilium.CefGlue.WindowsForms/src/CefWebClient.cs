// Stand-in for Xilium.CefGlue.WindowsForms' CefWebClient (CEF is not served here): the default client of CefWebBrowser.
namespace Xilium.CefGlue.WindowsForms
{
    public class CefWebClient : CefClient
    {
        private readonly CefLifeSpanHandler lifeSpanHandler;

        public CefWebClient(CefWebBrowser core)
        {
            lifeSpanHandler = new CefWebLifeSpanHandler(core);
        }

        protected override CefLifeSpanHandler GetLifeSpanHandler() => lifeSpanHandler;
    }
}
