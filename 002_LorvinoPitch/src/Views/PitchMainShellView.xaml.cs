/*
 * The main shell window, which can hide itself into a system tray icon. The constructor creates
 * the tray icon with the app icon and disposes it when the window closes. On a data context
 * change, the view model's IsHidden changes are observed on the window's dispatcher: hiding closes
 * every non-main window, hides the shell and shows the tray icon with a balloon tip, while
 * unhiding removes the icon and shows the shell. Double-clicking the icon, or a bring-to-front
 * message reaching the window procedure, asks the view model to restore the shell.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using Caliburn.Micro;
using Lorvino.Pitch.ViewModels;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Utils.App;
using JalleRio.Windows.Desktop.Views;

namespace Lorvino.Pitch.Views
{
    /// <summary>
    /// Interaction logic for PitchMainShellView.xaml
    /// </summary>
    public partial class PitchMainShellView : MainShellViewBase
    {
        private NotifyIcon notifyIcon;

        public PitchMainShellView()
        {
            InitializeComponent();
            notifyIcon = new NotifyIcon();
            notifyIcon.Icon = Properties.Resources.LorvinoAppIcon;
            // The tray icon goes with the shell, so none is left behind in the tray.
            Closed += (_, __) => notifyIcon.Dispose();
        }

        protected override void MainShellView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            base.MainShellView_DataContextChanged(sender, e);

            var viewModel = DataContext as PitchMainShellViewModel;

            notifyIcon.DoubleClick += (_, __) => { viewModel.RestoreHiddenShellIfNeeded(); };

            // ObserveOn(Dispatcher) moves each IsHidden value onto this window's thread, since
            // Hide, Show and the tray icon are touched here.
            viewModel.OnPropertyChanges(x => x.IsHidden)
                     .ObserveOn(Dispatcher)
                     .Subscribe(hidden =>
                     {
                         if (hidden)
                         {
                             IoC.Get<IViewManager>().CloseAllNonMainWindows();
                             Hide();
                             // The application title serves as tray tooltip, balloon title and the
                             // format argument of the balloon message.
                             var applicationName = System.Windows.Application.Current.GetTitle();
                             notifyIcon.Text = applicationName;
                             notifyIcon.Visible = true;
                             // 2000 is the balloon timeout in milliseconds, as
                             // NotifyIcon.ShowBalloonTip takes it.
                             notifyIcon.ShowBalloonTip(2000, applicationName, string.Format(JalleRio.Windows.Desktop.Properties.Resources.PitchUpdateInProgressExitUponFinishing, applicationName), ToolTipIcon.Info);
                         }
                         else
                         {
                             notifyIcon.Visible = false;
                             Show();
                         }
                     });
        }

        protected override System.IntPtr WndProc(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
        {
            // The SingleInstance bring-to-front message restores a shell hidden in the tray, and
            // the message still goes on to the base procedure.
            if (msg == SingleInstance.WM_BRINGTOFRONT)
            {
                var viewmodel = DataContext as PitchMainShellViewModel;
                viewmodel.RestoreHiddenShellIfNeeded();
            }

            return base.WndProc(hwnd, msg, wParam, lParam, ref handled);
        }
    }
}
