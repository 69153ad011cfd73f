using System;
using System.IO;
using System.Text;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Logging;

namespace JalleRio.Windows.Common.Logging
{
    /// <summary>
    /// Appends each line to the log file given by its creator: UTC time, level, kind, message.
    /// </summary>
    public class FileLogger : ILogger
    {
        // One lock for every instance, so two loggers of the same file never write at once.
        private static readonly object WriteLock = new object();
        private static readonly Encoding Utf8WithoutBom = new UTF8Encoding(false);

        private readonly string logFilePath;

        public FileLogger(string logFilePath)
        {
            this.logFilePath = logFilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(logFilePath)));
        }

        public void Info(LogType logType, string message)
        {
            Write("INFO", logType, message);
        }

        public void Error(LogType logType, string message)
        {
            Write("ERROR", logType, message);
        }

        public void Fatal(LogType logType, string message)
        {
            Write("FATAL", logType, message);
        }

        private void Write(string level, LogType logType, string message)
        {
            var line = $"{DateTime.UtcNow:o} {level} {logType} {message}{Environment.NewLine}";
            lock (WriteLock)
            {
                using (var stream = new FileStream(logFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                using (var writer = new StreamWriter(stream, Utf8WithoutBom))
                {
                    writer.Write(line);
                }
            }
        }
    }
}
