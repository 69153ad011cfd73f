// Stand-in for Xilium.CefGlue's CefEventFlags (CEF is not served here): modifier keys and mouse buttons of an input event.
using System;

namespace Xilium.CefGlue
{
    [Flags]
    public enum CefEventFlags : uint
    {
        ShiftDown = 1 << 1,
        ControlDown = 1 << 2,
        AltDown = 1 << 3
    }
}
