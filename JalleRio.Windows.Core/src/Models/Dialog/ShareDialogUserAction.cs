namespace JalleRio.Windows.Core.Models.Dialog
{
    /// <summary>
    /// How the share dialog was left.
    /// </summary>
    public enum ShareDialogUserAction
    {
        Cancel,
        PermissionsChanged
    }
}
