using JalleRio.Windows.Core.Interfaces.Logging;

namespace JalleRio.Windows.Core.Utils.Logging
{
    /// <summary>
    /// Nothing to set up or close: the log file is written line by line by the logger.
    /// </summary>
    public class LoggingManager : ILoggingManager
    {
    }
}
