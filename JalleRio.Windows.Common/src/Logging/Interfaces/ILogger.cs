using JalleRio.Windows.Logging;

namespace JalleRio.Windows.Common.Logging.Interfaces
{
    /// <summary>
    /// Writes lines to the program's log, each with its level and kind.
    /// </summary>
    public interface ILogger
    {
        void Info(LogType logType, string message);

        void Error(LogType logType, string message);

        void Fatal(LogType logType, string message);
    }
}
