/*
 * A browser-hosting presenter window that can trade screens with a child window. It keeps the
 * presenter view model, takes its window id and exposes itself as a Window. SwitchScreen swaps
 * positions: each window is set to normal state, moved to the other's restore-bounds top-left
 * corner, then returned to its earlier state, with dispatcher processing suspended throughout.
 */
using System.Windows;
using Caliburn.Micro;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.ViewModels;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Views;

namespace Lorvino.Pitch.Views
{
    /// <summary>
    /// Interaction logic for PresenterWindow.xaml
    /// </summary>
    public partial class PresenterWindow : BrowserContainerWindow, IPresenterWindow
    {
        public const double MinimumWidth = 960d;
        public const double MinimumHeight = 576d;

        public PresenterWindow(IPresenterViewModel presenterViewModel)
        {
            InitializeComponent();
            PresenterViewModel = presenterViewModel;
            Id = presenterViewModel.WindowId;
        }

        public IPresenterViewModel PresenterViewModel { get; }

        public WindowId Id { get; }

        public Window Window => this;

        /// <summary>
        /// Left empty, so focus requests for this window do nothing.
        /// </summary>
        public override void FocusOnContent()
        {
        }

        public void SwitchScreen(IChildWindow lorvinoWindow)
        {
            var targetBrowserContainerWindow = lorvinoWindow.Window;
            // Both states are captured first, since each window is set to Normal below and must
            // return to its own earlier state.
            var presenterWindowStateBeforeSwitch = this.WindowState;
            var targetWindowStateBeforeSwitch = targetBrowserContainerWindow.WindowState;

            // DisableProcessing holds back queued dispatcher work until the using block ends, so
            // nothing else runs between the moves.
            using (Dispatcher.DisableProcessing())
            {
                // Saved before the presenter moves, since the target needs this original corner
                // after the presenter has taken its place.
                var currentScreenExpectedContainerWindowRestoreBound = this.RestoreBounds;

                // Position changes in Normal state, then the old state returns, so a maximized
                // window re-maximizes on the screen it now occupies.
                this.WindowState = WindowState.Normal;
                this.Top = targetBrowserContainerWindow.RestoreBounds.Top;
                this.Left = targetBrowserContainerWindow.RestoreBounds.Left;
                this.WindowState = presenterWindowStateBeforeSwitch;
                
                targetBrowserContainerWindow.WindowState = WindowState.Normal;
                targetBrowserContainerWindow.Top = currentScreenExpectedContainerWindowRestoreBound.Top;
                targetBrowserContainerWindow.Left = currentScreenExpectedContainerWindowRestoreBound.Left;
                targetBrowserContainerWindow.WindowState = targetWindowStateBeforeSwitch;
            }
        }
    }
}
