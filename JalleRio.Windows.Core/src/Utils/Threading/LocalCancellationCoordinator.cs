using System;
using System.Threading;
using JalleRio.Windows.Core.Interfaces;

namespace JalleRio.Windows.Core.Utils.Threading
{
    /// <summary>
    /// Follows one reason of the <see cref="CancellationCoordinator"/>: the token of the reason's
    /// current round, read anew on every access.
    /// </summary>
    public class LocalCancellationCoordinator : ILocalCancellationCoordinator
    {
        private readonly CancellationCoordinator coordinator;
        private readonly CancellationReason reason;

        public LocalCancellationCoordinator(CancellationCoordinator coordinator, CancellationReason reason)
        {
            this.coordinator = coordinator;
            this.reason = reason;
        }

        public CancellationToken Token => coordinator.GetToken(reason);

        public void Register(IDisposable disposable)
        {
            coordinator.Register(reason, disposable);
        }
    }
}
