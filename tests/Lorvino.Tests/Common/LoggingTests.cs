/*
 * Checks structured logging and the file logger. A RecordingLogger keeps each level, log type and
 * message in memory. The StructuredLogging tests build entries with the fluent builder and parse
 * each recorded message as JSON to check field names and values, that adding a field leaves a
 * shared entry unchanged, and how error entries carry exception details. The file logger test
 * writes from two instances on parallel threads into one file in a new temporary folder. The
 * runtime info test uses a small LoggingManagerBase subclass to show that values are read at each
 * call and renamed through its key map.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Logging.Utils;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Logging;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lorvino.Tests.Common
{
    public class LoggingTests
    {
        /// <summary>
        /// A new recorder per test, since xUnit creates one class instance for each test.
        /// </summary>
        private readonly RecordingLogger logger = new RecordingLogger();

        [Fact]
        public void AnEntryIsWrittenAsOneJsonLineWithItsFields()
        {
            new StructuredLogging(logger)
                .Create(ActionLogFieldValues.CollaboratorInvite, ObjectLogFieldValues.DesktopApp, TriggerLogFieldValues.KeyboardApp)
                .WithFeature(FeatureLogFieldValues.Share)
                .AddField("collaborator_user_id", (double)42)
                .AddField("is_contact", true)
                .AddField("license_type_oid", null)
                .AddField(key: "media_download_result", value: new MediaDownloadResult(HttpStatusCode.NotFound))
                .WithConditionalErrorCode(null)
                .LogWithStatus(StatusLogFieldValues.Attempt);

            // Assert.Single fails unless exactly one line was written.
            var (level, logType, message) = Assert.Single(logger.Lines);
            Assert.Equal(("INFO", LogType.StructuredLog), (level, logType));
            // The entry must stay on one line, so the JSON may hold no newline.
            Assert.DoesNotContain("\n", message);
            var entry = JObject.Parse(message);
            Assert.Equal("CollaboratorInvite", (string)entry["action"]);
            Assert.Equal("DesktopApp", (string)entry["object"]);
            Assert.Equal("KeyboardApp", (string)entry["trigger"]);
            Assert.Equal("Share", (string)entry["feature"]);
            Assert.Equal("Attempt", (string)entry["status"]);
            Assert.Equal(42d, (double)entry["collaborator_user_id"]);
            Assert.True((bool)entry["is_contact"]);
            Assert.Equal(JTokenType.Null, entry["license_type_oid"].Type);
            Assert.Equal("http_404", (string)entry["media_download_result"]);
            Assert.False(entry.ContainsKey("error_code"));
            // Only checks that the timestamp parses as a date, not its value.
            Assert.True(DateTime.TryParse((string)entry["timestamp"], out _));
        }

        [Fact]
        public void AddingAFieldLeavesTheEntryItWasAddedToAsItWas()
        {
            var shared = new StructuredLogging(logger).CreateLogEntry(ActionLogFieldValues.Save, ObjectLogFieldValues.PdfExport, TriggerLogFieldValues.FeatureAction);

            // Logs a copy that has the extra field, then the shared entry itself, which must still
            // lack it.
            shared.AddField("first", 1).Log();
            shared.Log();

            Assert.True(JObject.Parse(logger.Lines[0].Message).ContainsKey("first"));
            Assert.False(JObject.Parse(logger.Lines[1].Message).ContainsKey("first"));
        }

        [Fact]
        public void AnErrorEntryCarriesTheErrorAndTheException()
        {
            Exception exception;
            // Thrown and caught so the exception has a stack trace, which is checked to contain
            // this test's name.
            try
            {
                throw new InvalidOperationException("pdom check crashed");
            }
            catch (Exception e)
            {
                exception = e;
            }

            var logEntry = new StructuredLogging(logger)
                .Create(ActionLogFieldValues.ExportPortableCheckPdomFailed, ObjectLogFieldValues.Application, TriggerLogFieldValues.System);
            // Kept by reassignment, since adding to an entry returns a new one, as the previous
            // test shows.
            logEntry = logEntry.AddExceptionInformationIfNotNull(exception);
            logEntry.LogError("CrashInNativeCode");
            // A null exception adds nothing, and LogError without an argument writes no error
            // field.
            logEntry.AddExceptionInformationIfNotNull(null).LogError();

            Assert.All(logger.Lines, line => Assert.Equal("ERROR", line.Level));
            var withText = JObject.Parse(logger.Lines[0].Message);
            Assert.Equal("CrashInNativeCode", (string)withText["error"]);
            Assert.Equal(typeof(InvalidOperationException).FullName, (string)withText["exception_type"]);
            Assert.Contains("pdom check crashed", (string)withText["exception"]);
            Assert.Contains(nameof(AnErrorEntryCarriesTheErrorAndTheException), (string)withText["exception"]);
            Assert.False(JObject.Parse(logger.Lines[1].Message).ContainsKey("error"));
        }

        [Fact]
        public void TheFileLoggerAppendsToTheFileAcrossInstancesAndThreads()
        {
            // A new folder that does not exist yet, so the logger has to create it; finally
            // deletes the whole folder.
            var path = Path.Combine(Path.GetTempPath(), "hlogging-" + Guid.NewGuid(), "app.log");
            try
            {
                // Written before the parallel loop, so it must be the first line.
                new FileLogger(path).Fatal(LogType.FlowActionLog_V2, "{\"first\":1}");
                var loggers = new[] { new FileLogger(path), new FileLogger(path) };

                // 400 INFO lines from two instances in parallel; their order is not fixed, so the
                // check below sorts both sides.
                Parallel.For(0, 400, i => loggers[i % 2].Info(LogType.StructuredLog, "line " + i));

                var lines = File.ReadAllLines(path);
                // One fatal line plus 400 info lines, so any lost or merged write changes the
                // count.
                Assert.Equal(401, lines.Length);
                // Format: a UTC timestamp ending in Z, then the level, the log type and the
                // message.
                Assert.Matches(@"^\d{4}-\d\d-\d\dT[\d:.]+Z FATAL FlowActionLog_V2 \{""first"":1\}$", lines[0]);
                Assert.Equal(
                    Enumerable.Range(0, 400).Select(i => "line " + i).OrderBy(s => s),
                    lines.Skip(1).Select(line => line.Substring(line.IndexOf(" INFO StructuredLog ", StringComparison.Ordinal) + 20)).OrderBy(s => s));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(path), true);
            }
        }

        [Fact]
        public void RuntimeInfoIsReadAtEachCallUnderTheKeysTheManagerMapsTo()
        {
            var connection = new Connection();
            var manager = new RenamingLoggingManager();
            // The platform information supplies app_version 1.2.3, and the preferences supply user
            // id 7.
            manager.Initialize(logger, new LoggerPlatformInformation("Windows 10", "1.2.3", "device-1", "session-1"), connection,
                new Preferences { UserAccount = new UserAccount { UserId = UserId.Create("7") } });
            // The culture pushed through OnNext is what comes back as desktop_locale.
            manager.OnNext(new CultureInfo("de-DE"));

            // Read before and after IsOnline changes, to show runtime info is built at each call.
            var offline = manager.RuntimeInfo();
            connection.IsOnline = true;
            var online = manager.RuntimeInfo();

            Assert.Equal("offline", offline["desktop_network_status"]);
            Assert.Equal("online", online["desktop_network_status"]);
            Assert.Equal("de-DE", online["desktop_locale"]);
            Assert.Equal("1.2.3", online["app_version"]);
            Assert.Equal("7", online["user_id"]);
            // The original key is replaced by its mapped name, not kept alongside it.
            Assert.False(online.ContainsKey("network_status"));
        }

        private class RenamingLoggingManager : LoggingManagerBase
        {
            /// <summary>
            /// A public wrapper so the test can call CreateRuntimeInfo.
            /// </summary>
            public IDictionary<string, object> RuntimeInfo() => CreateRuntimeInfo();

            public override Dictionary<string, string> CreateRuntimeInfoFieldKeyMap()
            {
                // Renames only these two keys; app_version and user_id keep their names, as the
                // test checks.
                return new Dictionary<string, string> { { "network_status", "desktop_network_status" }, { "app_language", "desktop_locale" } };
            }
        }

        private class Connection : IConnectionHealthChecker
        {
            public bool IsOnline { get; set; }

            /// <summary>
            /// Never emits, so the test changes IsOnline directly.
            /// </summary>
            public IObservable<bool> StatusChanged => Observable.Never<bool>();
        }

        private class Preferences : IPreferencesDataStorage
        {
            public UserAccount UserAccount { get; set; }

            public string UserAccountJson => null;

            public SessionData SessionData => null;

            public void UpdateUserAccount(UserAccount userAccount) => UserAccount = userAccount;

            public void UpdateSessionData(SessionData sessionData)
            {
            }
        }

        private class RecordingLogger : ILogger
        {
            /// <summary>
            /// Each call appends one tuple, so tests index lines in the order they were logged.
            /// </summary>
            public List<(string Level, LogType LogType, string Message)> Lines { get; } = new List<(string, LogType, string)>();

            public void Info(LogType logType, string message) => Lines.Add(("INFO", logType, message));

            public void Error(LogType logType, string message) => Lines.Add(("ERROR", logType, message));

            public void Fatal(LogType logType, string message) => Lines.Add(("FATAL", logType, message));
        }
    }
}
