using System;
using System.Windows;
using JalleRio.Windows.Core.Models.Platform;

namespace JalleRio.Windows.Desktop.Interfaces
{
    /// <summary>
    /// A window of the program other than the main window (editor, presenter view, PDF export).
    /// </summary>
    public interface IChildWindow
    {
        WindowId Id { get; }

        Window Window { get; }

        string Title { get; }

        void BringToFront();

        event EventHandler Closed;
    }
}
