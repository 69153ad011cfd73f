using JalleRio.Windows.Core.Utils;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Program-wide cancellation (logout, exit …) that the local cancellation coordinators follow.
    /// </summary>
    public interface IGlobalCancellationCoordinator
    {
        /// <summary>
        /// Cancels the work registered for the reason.
        /// </summary>
        void Cancel(CancellationReason reason);
    }
}
