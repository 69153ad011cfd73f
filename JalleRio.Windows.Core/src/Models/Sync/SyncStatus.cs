namespace JalleRio.Windows.Core.Models.Sync
{
    /// <summary>
    /// The state of the sync work queued for one presentation.
    /// </summary>
    public enum SyncStatus
    {
        None,
        Loading,
        Success,
        Error
    }
}
