// Stand-in for Xilium.CefGlue's CefContextMenuParams (CEF is not served here): where and on what a context menu was asked for.
namespace Xilium.CefGlue
{
    public sealed class CefContextMenuParams
    {
    }
}
