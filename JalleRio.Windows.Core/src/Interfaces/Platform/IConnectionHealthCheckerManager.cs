namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Starts the connection health checks (only injected by the first commit).
    /// </summary>
    public interface IConnectionHealthCheckerManager
    {
    }
}
