using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Cef.Utils
{
    /// <summary>
    /// Where and how much the browser runtime logs.
    /// </summary>
    public class CefLogConfig
    {
        public CefLogConfig(CefLogSeverity logSeverity, string logFilePath)
        {
            LogSeverity = logSeverity;
            LogFilePath = logFilePath;
        }

        public CefLogSeverity LogSeverity { get; }

        public string LogFilePath { get; }
    }
}
