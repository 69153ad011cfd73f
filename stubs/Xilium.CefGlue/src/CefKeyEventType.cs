// Stand-in for Xilium.CefGlue's CefKeyEventType (CEF is not served here).
namespace Xilium.CefGlue
{
    public enum CefKeyEventType
    {
        RawKeyDown = 0,
        KeyDown,
        KeyUp
    }
}
