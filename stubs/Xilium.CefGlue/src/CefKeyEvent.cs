// Stand-in for Xilium.CefGlue's CefKeyEvent (CEF is not served here): a keyboard event as the browser reports it.
namespace Xilium.CefGlue
{
    public sealed class CefKeyEvent
    {
        public CefKeyEventType EventType { get; set; }
        public CefEventFlags Modifiers { get; set; }
        /// <summary>
        /// The Windows virtual-key code.
        /// </summary>
        public int WindowsKeyCode { get; set; }
    }
}
