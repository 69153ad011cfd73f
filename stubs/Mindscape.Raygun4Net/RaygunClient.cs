// Stand-in for Mindscape.Raygun4Net's RaygunClient (the crash-report service is not served here): each report is one JSON line in a local file.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Mindscape.Raygun4Net
{
    /// <summary>
    /// Writes crash reports (exception, tags) as JSON lines to <see cref="ReportFilePath"/>
    /// instead of sending them to the Raygun service.
    /// </summary>
    public class RaygunClient
    {
        private static readonly object FileLock = new object();

        public RaygunClient(string apiKey)
        {
            ReportFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Raygun4Net", "crash-reports.jsonl");
        }

        /// <summary>
        /// The file the reports are appended to (under %LOCALAPPDATA%\Raygun4Net).
        /// </summary>
        public string ReportFilePath { get; }

        public void Send(Exception exception, IList<string> tags)
        {
            if (exception == null) return;
            var report = new
            {
                OccurredOn = DateTime.UtcNow,
                Tags = tags,
                Error = Describe(exception)
            };
            var line = JsonConvert.SerializeObject(report, Formatting.None);
            lock (FileLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(ReportFilePath));
                File.AppendAllText(ReportFilePath, line + Environment.NewLine);
            }
        }

        private static object Describe(Exception e)
        {
            return e == null ? null : new
            {
                ClassName = e.GetType().FullName,
                e.Message,
                e.StackTrace,
                InnerError = Describe(e.InnerException)
            };
        }
    }
}
