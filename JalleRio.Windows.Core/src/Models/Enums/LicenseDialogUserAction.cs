namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// How the licence expiration dialog was left.
    /// </summary>
    public enum LicenseDialogUserAction
    {
        Close,
        GotoLorvino
    }
}
