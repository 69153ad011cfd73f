// Stand-in for Mindscape.Raygun4Net's RaygunClient (the crash-report service is not served here): each report is one JSON line in a local file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Mindscape.Raygun4Net
{
    /// <summary>
    /// Writes crash reports (exception, tags, custom data) as JSON lines to <see cref="ReportFilePath"/>
    /// instead of sending them to the Raygun service.
    /// </summary>
    public class RaygunClient
    {
        private static readonly object FileLock = new object();

        public RaygunClient(string apiKey)
        {
            ApiKey = apiKey;
            ReportFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Raygun4Net", "crash-reports.jsonl");
        }

        public string ApiKey { get; }

        /// <summary>The file the reports are appended to (under %LOCALAPPDATA%\Raygun4Net by default).</summary>
        public string ReportFilePath { get; set; }

        public string ApplicationVersion { get; set; }

        public string User { get; set; }

        public void Send(Exception exception, IList<string> tags = null, IDictionary userCustomData = null)
        {
            if (exception == null) return;
            var report = new
            {
                OccurredOn = DateTime.UtcNow,
                ApplicationVersion,
                User,
                Tags = tags ?? new List<string>(),
                UserCustomData = userCustomData,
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
