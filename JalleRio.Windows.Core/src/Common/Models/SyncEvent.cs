using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Sync;

namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// The outcome of one synchronization of a presentation.
    /// </summary>
    public class SyncEvent
    {
        public SyncEvent(SyncAction action, SyncResult result)
        {
            Action = action;
            Result = result;
        }

        public SyncAction Action { get; }

        public SyncResult Result { get; }
    }
}
