using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Sync
{
    /// <summary>
    /// Decides what a presentation's sync must do and whether it may be queued.
    /// </summary>
    public interface ISyncCommandManager
    {
        Task<SyncAction> DetermineSyncActionAsync(LorvinoDescriptor lorvinoDescriptor);

        Task<bool> CanLorvinoBeAddedToQueue(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// The upload or download command for the presentation; null when it may not be queued or
        /// needs neither.
        /// </summary>
        Task<ISyncCommand> CreateSyncCommandAsync(LorvinoDescriptor lorvinoDescriptor);
    }
}
