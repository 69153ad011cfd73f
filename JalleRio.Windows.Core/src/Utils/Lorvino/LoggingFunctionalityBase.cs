/*
 * Base for presentation features that share one structured log event for being picked from a
 * presentation card's context menu. Subclasses get the logging instance through the protected
 * property to log their own events.
 */
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// A presentation feature that logs when it is picked from a presentation's context menu.
    /// </summary>
    public abstract class LoggingFunctionalityBase : ILoggingFunctionality
    {
        protected LoggingFunctionalityBase(IStructuredLogging structuredLogging)
        {
            StructuredLogging = structuredLogging;
        }

        protected IStructuredLogging StructuredLogging { get; }

        public virtual void LogSelectedFromContextMenu(LorvinoDescriptor lorvinoDescriptor)
        {
            // The entry records a select action on a presentation card, triggered from the context
            // menu, together with the ids of the given descriptor.
            StructuredLogging
                .CreateLogEntry(ActionLogFieldValues.Selected, ObjectLogFieldValues.LorvinoCard, TriggerLogFieldValues.ContextMenu)
                .WithLorvinoIds(lorvinoDescriptor)
                .Log();
        }
    }
}
