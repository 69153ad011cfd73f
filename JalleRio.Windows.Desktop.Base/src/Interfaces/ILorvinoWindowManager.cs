using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Platform;

namespace JalleRio.Windows.Desktop.Interfaces
{
    /// <summary>
    /// Creates the program's windows and finds the open ones by their <see cref="WindowId"/>.
    /// </summary>
    public interface ILorvinoWindowManager : IWindowManager, IChildWindowStatusMonitor
    {
        Window MainWindow { get; }

        /// <summary>
        /// The ids of the open child windows, in opening order.
        /// </summary>
        IEnumerable<WindowId> OpenedWindowIds { get; }

        /// <summary>
        /// The open child window with this id, or null.
        /// </summary>
        IChildWindow GetChildWindow(WindowId windowId);

        /// <summary>
        /// The open editor window of the presentation, or null.
        /// </summary>
        ILorvinoWindow GetLorvinoWindow(Lid lid);

        /// <summary>
        /// The main window for <see cref="WindowId.MainWindow"/>, else the open child window with
        /// this id, or null.
        /// </summary>
        Window GetWindowById(WindowId windowId);

        void BringMainWindowToFront();
    }
}
