namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// The button a plain dialog was closed with; Default when it was closed without one.
    /// </summary>
    public enum CommonUserAction
    {
        Default,
        Close,
        Accept,
        Button1Click
    }
}
