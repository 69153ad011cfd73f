namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// Where a manual update check was started.
    /// </summary>
    public enum UpdateStartedFrom
    {
        MenuBar,
        UpdateDialog,
        Settings
    }
}
