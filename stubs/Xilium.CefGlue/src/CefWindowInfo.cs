// Stand-in for Xilium.CefGlue's CefWindowInfo (CEF is not served here): the native window a browser is placed in.
using System;

namespace Xilium.CefGlue
{
    public sealed class CefWindowInfo
    {
        public static CefWindowInfo Create() => new CefWindowInfo();

        public IntPtr ParentHandle { get; set; }

        public void SetAsChild(IntPtr parentHandle, int x, int y, int width, int height)
        {
            ParentHandle = parentHandle;
        }
    }
}
