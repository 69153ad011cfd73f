/*
 * Builds structured log entries whose JSON fields are never changed, and writes each one as a
 * single line through the given ILogger. Create sets the action, object and trigger fields; every
 * Add/With call deep-clones the fields and returns a new entry, so one entry can be extended along
 * different paths. Log and LogWithStatus write at Info level and LogError at Error level, both
 * under LogType.StructuredLog. The timestamp is taken when the line is written.
 */
using System;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace JalleRio.Windows.Common.Logging
{
    /// <summary>
    /// Written as one line of JSON: timestamp, action, object and trigger, then the fields in the
    /// order they were added. Enum values are written by name.
    /// </summary>
    public class StructuredLogEntry : IStructuredLogEntry
    {
        /// <summary>
        /// StringEnumConverter writes added enum values as names: a status of Failed is written as
        /// "Failed", not its number 8.
        /// </summary>
        private static readonly JsonSerializer ValueSerializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            Converters = { new StringEnumConverter() }
        });

        private readonly ILogger logger;
        private readonly JObject fields;

        private StructuredLogEntry(ILogger logger, JObject fields)
        {
            this.logger = logger;
            this.fields = fields;
        }

        /// <summary>
        /// The three fields are converted with ToString, giving the member name, and come before
        /// any field added later.
        /// </summary>
        public static StructuredLogEntry Create(ILogger logger, ActionLogFieldValues action, ObjectLogFieldValues @object, TriggerLogFieldValues trigger)
        {
            var fields = new JObject
            {
                ["action"] = action.ToString(),
                ["object"] = @object.ToString(),
                ["trigger"] = trigger.ToString()
            };
            return new StructuredLogEntry(logger, fields);
        }

        public IStructuredLogEntry AddField(string key, object value)
        {
            return WithFieldAdded(key, value);
        }

        public IStructuredLogEntry WithField(string key, object value)
        {
            return AddField(key, value);
        }

        public IStructuredLogEntry WithConditionalStringField(string key, string value)
        {
            // Null or empty returns this same entry without copying.
            return string.IsNullOrEmpty(value) ? this : AddField(key, value);
        }

        public IStructuredLogEntry WithFeature(FeatureLogFieldValues feature)
        {
            return AddField("feature", feature);
        }

        public IStructuredLogEntry WithErrorCode(ErrorLogFieldValues errorCode)
        {
            return AddField("error_code", errorCode);
        }

        public IStructuredLogEntry WithConditionalErrorCode(string errorCode)
        {
            return WithConditionalStringField("error_code", errorCode);
        }

        public IStructuredLogEntry WithErrorMessage(string errorMessage)
        {
            return AddField("error_message", errorMessage);
        }

        public IStructuredLogEntry WithProcessId(string processId)
        {
            return AddField("process_id", processId);
        }

        public IStructuredLogEntry AddExceptionInformationIfNotNull(Exception exception)
        {
            if (exception == null)
            {
                return this;
            }

            return AddField("exception_type", exception.GetType().FullName)
                .AddField("exception", exception.ToString());
        }

        public void Log()
        {
            logger.Info(LogType.StructuredLog, ToJsonLine());
        }

        public void LogWithStatus(StatusLogFieldValues status)
        {
            // The status goes on a copy, so this entry stays without one and can be logged again.
            AddField("status", status).Log();
        }

        public void LogWithStatus(bool succeeded)
        {
            LogWithStatus(succeeded ? StatusLogFieldValues.Success : StatusLogFieldValues.Failed);
        }

        public void LogError(string error = null)
        {
            // Only null skips the error field; an empty string is still added. No status field is
            // set.
            var entry = error == null ? this : WithFieldAdded("error", error);
            logger.Error(LogType.StructuredLog, entry.ToJsonLine());
        }

        private StructuredLogEntry WithFieldAdded(string key, object value)
        {
            // Setting an existing key replaces its value in place; a new key is appended after the
            // others.
            var newFields = (JObject)fields.DeepClone();
            newFields[key] = ToFieldValue(value);
            return new StructuredLogEntry(logger, newFields);
        }

        private static JToken ToFieldValue(object value)
        {
            if (value == null)
            {
                return JValue.CreateNull();
            }

            // A value with no plain JSON form (e.g. a download result) is written as its text.
            var token = JToken.FromObject(value, ValueSerializer);
            // Numbers, strings, booleans and enum names stay as tokens; anything serialized to an
            // object or array becomes its ToString text.
            return token is JContainer ? new JValue(value.ToString()) : token;
        }

        private string ToJsonLine()
        {
            var line = new JObject { ["timestamp"] = DateTime.UtcNow.ToString("o") };
            // The timestamp is added first so that it leads the line; a non-null field named
            // timestamp would replace it in the merge.
            line.Merge(fields);
            // Formatting.None keeps the entry on one line; newlines inside values such as
            // exception text are escaped by JSON.
            return line.ToString(Formatting.None);
        }
    }
}
