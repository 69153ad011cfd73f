// Stand-in for Xilium.CefGlue's CefFrame (CEF is not served here): a frame of the stand-in browser; it runs no page and no script.
namespace Xilium.CefGlue
{
    public sealed class CefFrame
    {
        public string Url { get; private set; } = string.Empty;

        public void ExecuteJavaScript(string code, string url, int line)
        {
            // The stand-in has no script engine.
        }

        /// <summary>
        /// The stand-in loads no page; it only takes the new address.
        /// </summary>
        public void LoadUrl(string url) => Url = url;
    }
}
