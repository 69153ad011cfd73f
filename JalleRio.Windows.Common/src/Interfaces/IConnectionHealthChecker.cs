using System;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Whether the backend can be reached.
    /// </summary>
    public interface IConnectionHealthChecker
    {
        bool IsOnline { get; }

        /// <summary>
        /// Emits the new state on each change; it does not replay the current one.
        /// </summary>
        IObservable<bool> StatusChanged { get; }
    }
}
