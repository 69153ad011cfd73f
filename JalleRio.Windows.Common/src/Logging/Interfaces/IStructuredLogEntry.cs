using System;
using JalleRio.Windows.Common.Logging.Models.LogFields;

namespace JalleRio.Windows.Common.Logging.Interfaces
{
    /// <summary>
    /// A structured log entry being built. An entry is never changed: every With/Add member returns
    /// a new entry with the field added (a later value replaces an earlier one of the same key).
    /// </summary>
    public interface IStructuredLogEntry
    {
        IStructuredLogEntry AddField(string key, object value);

        /// <summary>
        /// The same as <see cref="AddField"/>.
        /// </summary>
        IStructuredLogEntry WithField(string key, object value);

        /// <summary>
        /// Adds the field only when the value is not null or empty.
        /// </summary>
        IStructuredLogEntry WithConditionalStringField(string key, string value);

        IStructuredLogEntry WithFeature(FeatureLogFieldValues feature);

        IStructuredLogEntry WithErrorCode(ErrorLogFieldValues errorCode);

        /// <summary>
        /// Adds the error code only when it is not null or empty.
        /// </summary>
        IStructuredLogEntry WithConditionalErrorCode(string errorCode);

        IStructuredLogEntry WithErrorMessage(string errorMessage);

        IStructuredLogEntry WithProcessId(string processId);

        /// <summary>
        /// Adds the exception's type and full text; a null exception leaves the entry as it is.
        /// </summary>
        IStructuredLogEntry AddExceptionInformationIfNotNull(Exception exception);

        void Log();

        void LogWithStatus(StatusLogFieldValues status);

        /// <summary>
        /// Logs with the status Success, or Failed when <paramref name="succeeded"/> is false.
        /// </summary>
        void LogWithStatus(bool succeeded);

        /// <summary>
        /// Logs the entry as an error, with the error text when one is given.
        /// </summary>
        void LogError(string error = null);
    }
}
