namespace JalleRio.Windows.Core.Models.Sync
{
    /// <summary>
    /// How a sync of one presentation ended.
    /// </summary>
    public enum SyncResult
    {
        Success,
        Failed,
        Cancelled,
        NoSyncNeeded,
        NotAuthenticated,
        SkippedBecauseOffline
    }
}
