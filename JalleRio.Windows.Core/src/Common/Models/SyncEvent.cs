using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Sync;

namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// The outcome of one synchronization of a presentation.
    /// </summary>
    public class SyncEvent
    {
        public SyncEvent(Lid lid, SyncAction action, SyncResult result)
        {
            Lid = lid;
            Action = action;
            Result = result;
        }

        public Lid Lid { get; }

        public SyncAction Action { get; }

        public SyncResult Result { get; }
    }
}
