// Stand-in for Xilium.CefGlue's CefPopupFeatures (CEF is not served here): the window features a page asks for its popup.
namespace Xilium.CefGlue
{
    public sealed class CefPopupFeatures
    {
    }
}
