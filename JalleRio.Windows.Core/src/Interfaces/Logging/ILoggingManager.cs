namespace JalleRio.Windows.Core.Interfaces.Logging
{
    /// <summary>
    /// Sets up and closes the program's logging (only injected by the first commit).
    /// </summary>
    public interface ILoggingManager
    {
    }
}
