using System;
using System.IO;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Cef.Utils
{
    /// <summary>
    /// The browser runtime's log files: one per start, in the user's local application data, kept for a week.
    /// </summary>
    public static class CefLoggingHelper
    {
        private const string LogFilePrefix = "cef_";
        private const string LogFileExtension = ".log";
        private static readonly TimeSpan LogFileLifetime = TimeSpan.FromDays(7);

        private static readonly string LogFolderPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Lorvino", "Logs", "Cef");

        /// <summary>
        /// Deletes the log files last written more than a week ago; files in use are left alone.
        /// </summary>
        public static void DeleteOldLogFiles()
        {
            if (!Directory.Exists(LogFolderPath))
            {
                return;
            }

            foreach (var logFile in Directory.GetFiles(LogFolderPath, LogFilePrefix + "*" + LogFileExtension))
            {
                try
                {
                    if (DateTime.UtcNow - File.GetLastWriteTimeUtc(logFile) > LogFileLifetime)
                    {
                        File.Delete(logFile);
                    }
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        /// <summary>
        /// Warnings and errors, into a new file named after the start time.
        /// </summary>
        public static CefLogConfig GetLogConfig()
        {
            Directory.CreateDirectory(LogFolderPath);
            var fileName = LogFilePrefix + DateTime.Now.ToString("yyyyMMdd_HHmmss") + LogFileExtension;
            return new CefLogConfig(CefLogSeverity.Warning, Path.Combine(LogFolderPath, fileName));
        }
    }
}
