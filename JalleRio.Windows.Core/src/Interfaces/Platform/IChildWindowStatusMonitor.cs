using System;
using JalleRio.Windows.Core.Models.Platform;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Reports the opening and closing of windows other than the main one (editors, exports …).
    /// </summary>
    public interface IChildWindowStatusMonitor
    {
        IObservable<WindowId> ChildWindowOpened { get; }

        IObservable<WindowId> ChildWindowClosed { get; }

        bool IsAnyChildWindowOpened { get; }
    }
}
