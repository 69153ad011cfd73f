namespace JalleRio.Windows.Core.Interfaces.Logging
{
    /// <summary>
    /// Logs start-up steps (only injected by the first commit).
    /// </summary>
    public interface IInitializationLoggingHelper
    {
    }
}
