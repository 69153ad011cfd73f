using System;
using System.Threading;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// Cancellation tied to one reason (logout, exit, view closing …): the token is cancelled and
    /// the registered objects are disposed when that reason occurs.
    /// </summary>
    public interface ILocalCancellationCoordinator
    {
        CancellationToken Token { get; }

        void Register(IDisposable disposable);
    }
}
