using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using Point = System.Windows.Point;

namespace JalleRio.Windows.Desktop.Utils.UI
{
    /// <summary>
    /// Finds the monitors windows are on and places windows on them. Monitor coordinates are
    /// pixels, window coordinates device-independent units at the system DPI.
    /// </summary>
    public static class ScreenHelper
    {
        /// <summary>
        /// The monitor showing the largest part of the window (for a window not shown yet: the
        /// one under its top left corner).
        /// </summary>
        public static Screen GetScreen(Window window)
        {
            var handle = new WindowInteropHelper(window).Handle;
            if (handle != IntPtr.Zero)
            {
                return Screen.FromHandle(handle);
            }

            var pixelsPerDip = GetPixelsPerDip();
            return Screen.FromPoint(new System.Drawing.Point(
                (int)(window.Left * pixelsPerDip), (int)(window.Top * pixelsPerDip)));
        }

        public static Screen GetPrimaryScreen()
        {
            return Screen.PrimaryScreen ?? Screen.AllScreens.FirstOrDefault();
        }

        /// <summary>
        /// The top left corner (Left, Top) of a window of this size centred in the monitor's
        /// working area.
        /// </summary>
        public static Point GetCenterScreenPosition(Screen screen, double width, double height)
        {
            var area = ToDips(screen.WorkingArea);
            return new Point(area.Left + (area.Width - width) / 2, area.Top + (area.Height - height) / 2);
        }

        /// <summary>
        /// Moves the window to the monitor, keeping its size and its place relative to the
        /// working area where it fits, and its window state.
        /// </summary>
        public static void MoveTo(Window window, Screen screen)
        {
            var state = window.WindowState;
            var from = ToDips(GetScreen(window).WorkingArea);
            var to = ToDips(screen.WorkingArea);

            // Left and Top apply to the restored window; a maximized one would stay where it is.
            window.WindowState = WindowState.Normal;
            var bounds = window.RestoreBounds.IsEmpty
                ? new Rect(window.Left, window.Top, window.ActualWidth, window.ActualHeight)
                : window.RestoreBounds;
            window.Left = to.Left + Math.Max(0, Math.Min(bounds.Left - from.Left, to.Width - bounds.Width));
            window.Top = to.Top + Math.Max(0, Math.Min(bounds.Top - from.Top, to.Height - bounds.Height));
            window.WindowState = state;
        }

        private static Rect ToDips(Rectangle pixels)
        {
            var dipsPerPixel = 1 / GetPixelsPerDip();
            return new Rect(pixels.Left * dipsPerPixel, pixels.Top * dipsPerPixel,
                pixels.Width * dipsPerPixel, pixels.Height * dipsPerPixel);
        }

        private static double GetPixelsPerDip()
        {
            using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                return graphics.DpiX / 96d;
            }
        }
    }
}
