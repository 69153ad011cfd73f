/*
 * Window that hosts the PDF export view, identifies itself by the view model's window id, and lets
 * callers bring it forward or watch for it closing.
 */
using System;
using System.Windows;
using MahApps.Metro.Controls;
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Utils.UI;
using Xilium.CefGlue.WindowsForms;

namespace Lorvino.Pitch.Views
{
    public partial class PitchPdfExportWindow : MetroWindow, IChildWindow
    {
        public PitchPdfExportWindow(IPitchPdfExportViewModel viewModel)
        {
            InitializeComponent();
            Id = viewModel.WindowId;
            Closed += OnClosed;
        }

        /// <summary>
        /// Disposes the window's content, when it is disposable, after the window has closed.
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
        {
            (Content as IDisposable)?.Dispose();
        }

        public WindowId Id { get; }

        public Window Window
        {
            get { return this; }
        }

        public void BringToFront()
        {
            this.RestoreAndActivate();
        }

        /// <summary>
        /// Forwards the interface's Closed event to the window's own Closed event.
        /// </summary>
        event EventHandler IChildWindow.Closed
        {
            add { Closed += value; }
            remove { Closed -= value; }
        }
    }
}
