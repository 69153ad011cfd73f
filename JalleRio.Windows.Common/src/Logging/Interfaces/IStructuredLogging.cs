using JalleRio.Windows.Common.Logging.Models.LogFields;

namespace JalleRio.Windows.Common.Logging.Interfaces
{
    /// <summary>
    /// Builds structured log entries: what was done (action), to what (object) and what caused it
    /// (trigger), plus fields added on the returned entry before it is logged.
    /// </summary>
    public interface IStructuredLogging
    {
        IStructuredLogEntry CreateLogEntry(ActionLogFieldValues action, ObjectLogFieldValues @object, TriggerLogFieldValues trigger);

        /// <summary>
        /// The same as <see cref="CreateLogEntry"/>.
        /// </summary>
        IStructuredLogEntry Create(ActionLogFieldValues action, ObjectLogFieldValues @object, TriggerLogFieldValues trigger);

        /// <summary>
        /// Logs an entry with no further fields.
        /// </summary>
        void Log(ActionLogFieldValues action, ObjectLogFieldValues @object, TriggerLogFieldValues trigger = TriggerLogFieldValues.Undefined);
    }
}
