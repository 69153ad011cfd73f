namespace JalleRio.Windows.Core.Utils
{
    /// <summary>
    /// The event a local cancellation coordinator cancels its work on.
    /// </summary>
    public enum CancellationReason
    {
        Logout,
        Exit,
        ApplicationClosing,
        ViewClosing
    }
}
