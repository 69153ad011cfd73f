namespace JalleRio.Windows.Core.Models.Dialog
{
    /// <summary>
    /// How the share-via-link dialog was left.
    /// </summary>
    public enum ShareViaLinkUserAction
    {
        Ok,
        Cancel
    }
}
