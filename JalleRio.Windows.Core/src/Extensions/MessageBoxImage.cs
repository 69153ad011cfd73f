namespace JalleRio.Windows.Core.Extensions
{
    /// <summary>
    /// The icon a message box shows beside its text.
    /// </summary>
    public enum MessageBoxImage
    {
        None,
        BlackExplanationMark
    }
}
