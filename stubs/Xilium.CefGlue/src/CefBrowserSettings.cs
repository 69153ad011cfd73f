// Stand-in for Xilium.CefGlue's CefBrowserSettings (CEF is not served here): per-browser options.
namespace Xilium.CefGlue
{
    public sealed class CefBrowserSettings
    {
    }
}
