// Stand-in for Xilium.CefGlue's CefWindowOpenDisposition (CEF is not served here): where a page asks a new page to open.
namespace Xilium.CefGlue
{
    public enum CefWindowOpenDisposition
    {
    }
}
