using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Core.Utils.Platform
{
    /// <summary>
    /// Injected by the first commit, which calls nothing on it: the connection checks run in the
    /// connection health checker itself.
    /// </summary>
    public class ConnectionHealthCheckerManager : IConnectionHealthCheckerManager
    {
    }
}
