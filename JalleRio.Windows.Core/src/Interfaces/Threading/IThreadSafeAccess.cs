using System;

namespace JalleRio.Windows.Core.Interfaces.Threading
{
    /// <summary>
    /// Guards a state that one party at a time may change, while others may forbid changes.
    /// </summary>
    public interface IThreadSafeAccess
    {
        /// <summary>
        /// Tries to take the right to change the state; dispose to give it back.
        /// </summary>
        IExclusiveAccess RequestStateChange();

        /// <summary>
        /// Forbids changes until disposed.
        /// </summary>
        IDisposable ProhibitStateChange();
    }
}
