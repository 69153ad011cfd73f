namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Handles the logger's output (only injected by the first commit).
    /// </summary>
    public interface IHsLoggerHandler
    {
    }
}
