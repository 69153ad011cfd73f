using System;

namespace JalleRio.Windows.Common.Logging.Models.LogFields
{
    /// <summary>
    /// Tells, on an enum member that names an outcome, which status (and for a failure, which
    /// error code) the outcome is logged with.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LogStatusInformationWithErrorCodeAttribute : Attribute
    {
        public LogStatusInformationWithErrorCodeAttribute(StatusLogFieldValues status)
        {
            Status = status;
        }

        /// <summary>
        /// An outcome that carries an error code is a failure.
        /// </summary>
        public LogStatusInformationWithErrorCodeAttribute(ErrorLogFieldValues errorCode)
        {
            Status = StatusLogFieldValues.Failed;
            ErrorCode = errorCode;
        }

        public StatusLogFieldValues Status { get; }

        public ErrorLogFieldValues? ErrorCode { get; }
    }
}
