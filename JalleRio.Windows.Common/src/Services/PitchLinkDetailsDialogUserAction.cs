namespace JalleRio.Windows.Common.Services
{
    /// <summary>
    /// How the user closed the link details dialog.
    /// </summary>
    public enum PitchLinkDetailsDialogUserAction
    {
        Ok,
        Cancel
    }
}
