namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// What a sync of one presentation must do.
    /// </summary>
    public enum SyncAction
    {
        None,
        Upload,
        Download,
        Delete,
        CreateAndPoll
    }
}
