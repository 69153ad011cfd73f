/*
 * Turns an action, an object and a trigger into structured log entries written through the logger
 * given at construction. Create only forwards to CreateLogEntry, which passes that logger and the
 * three values to StructuredLogEntry.Create. Log builds such an entry and logs it at once.
 */
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;

namespace JalleRio.Windows.Common.Logging
{
    public class StructuredLogging : IStructuredLogging
    {
        private readonly ILogger logger;

        public StructuredLogging(ILogger logger)
        {
            this.logger = logger;
        }

        public IStructuredLogEntry CreateLogEntry(ActionLogFieldValues action, ObjectLogFieldValues @object, TriggerLogFieldValues trigger)
        {
            return StructuredLogEntry.Create(logger, action, @object, trigger);
        }

        public IStructuredLogEntry Create(ActionLogFieldValues action, ObjectLogFieldValues @object, TriggerLogFieldValues trigger)
        {
            return CreateLogEntry(action, @object, trigger);
        }

        /// <summary>
        /// The trigger falls back to Undefined when the caller leaves it out.
        /// </summary>
        public void Log(ActionLogFieldValues action, ObjectLogFieldValues @object, TriggerLogFieldValues trigger = TriggerLogFieldValues.Undefined)
        {
            CreateLogEntry(action, @object, trigger).Log();
        }
    }
}
