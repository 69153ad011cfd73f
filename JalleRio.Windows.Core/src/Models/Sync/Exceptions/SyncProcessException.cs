using System;

namespace JalleRio.Windows.Core.Models.Sync.Exceptions
{
    /// <summary>
    /// Ends a sync command early with the given result.
    /// </summary>
    public class SyncProcessException : Exception
    {
        public SyncProcessException(SyncResult syncResult)
            : base("The sync ended with " + syncResult + ".")
        {
            SyncResult = syncResult;
        }

        public SyncResult SyncResult { get; }
    }
}
