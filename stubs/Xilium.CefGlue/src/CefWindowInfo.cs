// Stand-in for Xilium.CefGlue's CefWindowInfo (CEF is not served here): the native window a browser is placed in.
namespace Xilium.CefGlue
{
    public sealed class CefWindowInfo
    {
    }
}
