using System;
using System.Windows;
using JalleRio.Windows.Desktop.Utils.UI;

namespace JalleRio.Windows.Desktop.Views
{
    /// <summary>
    /// A window whose content is a browser view (editor, presenter view). It can switch to full
    /// screen and back, and releases its content when it closes.
    /// </summary>
    public abstract class BrowserContainerWindow : Window
    {
        private bool isInFullScreen;
        private WindowState stateBeforeFullScreen;
        private WindowStyle styleBeforeFullScreen;
        private ResizeMode resizeModeBeforeFullScreen;

        /// <summary>
        /// Gives the keyboard focus to the browser in the window.
        /// </summary>
        public abstract void FocusOnContent();

        public void BringToFront()
        {
            this.RestoreAndActivate();
            FocusOnContent();
        }

        /// <summary>
        /// Fills the whole monitor the window is on, without frame and over the taskbar.
        /// </summary>
        public void ShowInFullScreen()
        {
            if (isInFullScreen)
            {
                return;
            }

            isInFullScreen = true;
            stateBeforeFullScreen = WindowState;
            styleBeforeFullScreen = WindowStyle;
            resizeModeBeforeFullScreen = ResizeMode;

            // A window maximized with its frame keeps the taskbar free; the frame goes first.
            WindowState = WindowState.Normal;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Restores the frame and the window state from before <see cref="ShowInFullScreen"/>.
        /// </summary>
        public void ExitFullScreen()
        {
            if (!isInFullScreen)
            {
                return;
            }

            isInFullScreen = false;
            WindowState = WindowState.Normal;
            WindowStyle = styleBeforeFullScreen;
            ResizeMode = resizeModeBeforeFullScreen;
            WindowState = stateBeforeFullScreen;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            (Content as IDisposable)?.Dispose();
        }
    }
}
