namespace JalleRio.Windows.Core.Interfaces.Logging
{
    /// <summary>
    /// Logs sign-in events (only injected by the first commit).
    /// </summary>
    public interface ILoginLoggingHelper
    {
    }
}
