using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Desktop.Utils.App;
using JalleRio.Windows.Desktop.Utils.UI;

namespace JalleRio.Windows.Desktop.Views
{
    /// <summary>
    /// The main window. It comes to the front when a later launch of the program asks for it
    /// (<see cref="SingleInstance.WM_BRINGTOFRONT"/>) and passes files dropped on it to its
    /// <see cref="MainShellViewModel"/>. Not abstract: the derived view's XAML names its root
    /// (x:Name), which needs a public constructor.
    /// </summary>
    public class MainShellViewBase : Window
    {
        private MainShellViewModel mainShellViewModel;

        public MainShellViewBase()
        {
            AllowDrop = true;
            DataContextChanged += MainShellView_DataContextChanged;
            DragOver += OnDragOver;
            Drop += OnDrop;
        }

        protected virtual void MainShellView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            mainShellViewModel = e.NewValue as MainShellViewModel;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            (PresentationSource.FromVisual(this) as HwndSource)?.AddHook(WndProc);
        }

        /// <summary>
        /// Handles the window messages of the main window.
        /// </summary>
        protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == SingleInstance.WM_BRINGTOFRONT)
            {
                this.RestoreAndActivate();
                handled = true;
            }

            return IntPtr.Zero;
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            e.Effects = GetDroppableFiles(e) != null ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            var files = GetDroppableFiles(e);
            if (files != null)
            {
                mainShellViewModel.FilesDroppedAsync(files).Forget();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The dropped files when the view model takes them now, else null.
        /// </summary>
        private IEnumerable<string> GetDroppableFiles(DragEventArgs e)
        {
            var files = e.Data.GetData(DataFormats.FileDrop) as string[];
            return files != null && mainShellViewModel != null && mainShellViewModel.IsAnyFileDroppableCurrently(files)
                ? files
                : null;
        }
    }
}
