// Stand-in for Xilium.CefGlue's CefLogSeverity (CEF is not served here).
namespace Xilium.CefGlue
{
    public enum CefLogSeverity
    {
        Warning = 3
    }
}
