using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Core.Utils.Logging
{
    /// <summary>
    /// Holds no output of its own: its users only keep it and dispose it if disposable.
    /// </summary>
    public class HsLoggerHandler : IHsLoggerHandler
    {
    }
}
