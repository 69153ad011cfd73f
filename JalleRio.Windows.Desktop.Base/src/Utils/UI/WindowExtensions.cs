using System.Windows;

namespace JalleRio.Windows.Desktop.Utils.UI
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Shows the window if hidden, restores it if minimized, and brings it to the front with
        /// the focus.
        /// </summary>
        public static void RestoreAndActivate(this Window window)
        {
            if (!window.IsVisible)
            {
                window.Show();
            }

            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }

            // Activate alone does not lift a window over the foreground one of another program;
            // toggling Topmost does.
            window.Activate();
            window.Topmost = true;
            window.Topmost = false;
        }
    }
}
