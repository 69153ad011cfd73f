/*
 * Hands out the cancellation coordinator tied to a given cancellation reason.
 */
using JalleRio.Windows.Core.Utils;

namespace JalleRio.Windows.Core.Interfaces
{
    public interface ILocalCancellationCoordinatorFactory
    {
        ILocalCancellationCoordinator GetLocalCancellationCoordinator(CancellationReason reason);
    }
}
