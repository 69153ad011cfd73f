namespace JalleRio.Windows.Core.Interfaces.Logging
{
    /// <summary>
    /// Logs export events (only injected by the first commit).
    /// </summary>
    public interface IExportLoggingHelper
    {
    }
}
