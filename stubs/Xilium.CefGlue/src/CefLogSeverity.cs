// Stand-in for Xilium.CefGlue's CefLogSeverity (CEF is not served here).
namespace Xilium.CefGlue
{
    public enum CefLogSeverity
    {
        Default = 0,
        Verbose = 1,
        Info = 2,
        Warning = 3,
        Error = 4,
        Disable = 99
    }
}
