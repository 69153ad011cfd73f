namespace JalleRio.Windows.Core.Interfaces.Logging
{
    /// <summary>
    /// Logs home screen actions (only injected by the first commit).
    /// </summary>
    public interface IHomeScreenLoggingHelper
    {
    }
}
