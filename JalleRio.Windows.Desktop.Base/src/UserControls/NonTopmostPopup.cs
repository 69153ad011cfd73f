using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace JalleRio.Windows.Desktop.UserControls
{
    /// <summary>
    /// A popup that stays above its own window but not above other programs' windows (a WPF
    /// popup is topmost by default).
    /// </summary>
    public class NonTopmostPopup : Popup
    {
        private static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOACTIVATE = 0x0010;

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            ShowNonTopmost();
        }

        /// <summary>
        /// Puts the open popup at the top of the non-topmost windows, i.e. just above its own
        /// window while that one is in front.
        /// </summary>
        public void ShowNonTopmost()
        {
            if (Child == null || !(PresentationSource.FromVisual(Child) is HwndSource source))
            {
                return;
            }

            SetWindowPos(source.Handle, HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE);
        }

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);
    }
}
