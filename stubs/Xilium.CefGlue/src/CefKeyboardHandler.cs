// Stand-in for Xilium.CefGlue's CefKeyboardHandler (CEF is not served here): the keyboard handler base class.
using System;

namespace Xilium.CefGlue
{
    public abstract class CefKeyboardHandler
    {
        /// <summary>
        /// Called before the page sees the key; true consumes it.
        /// </summary>
        protected internal virtual bool OnPreKeyEvent(CefBrowser browser, CefKeyEvent keyEvent, IntPtr os_event, out bool isKeyboardShortcut)
        {
            isKeyboardShortcut = false;
            return false;
        }

        /// <summary>
        /// Called after the page did not handle the key; true consumes it.
        /// </summary>
        protected internal virtual bool OnKeyEvent(CefBrowser browser, CefKeyEvent keyEvent, IntPtr osEvent)
        {
            return false;
        }
    }
}
