// Stand-in for Xilium.CefGlue's CefPostDataElementType (CEF is not served here).
namespace Xilium.CefGlue
{
    public enum CefPostDataElementType
    {
        Empty,
        Bytes
    }
}
