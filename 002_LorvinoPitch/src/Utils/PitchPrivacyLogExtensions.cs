/*
 * Builds a structured log entry for privacy actions on an item: the action, object and trigger
 * values, the item's detailed info and ids, and the Privacy feature tag.
 */
using Lorvino.Pitch.Models.Enums;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Models.Lorvino;

namespace Lorvino.Pitch.Utils
{
    public static class PitchPrivacyLogExtensions
    {
        public static IStructuredLogEntry CreatePrivacyLog(
            this IStructuredLogging structuredLogging,
            LorvinoDescriptor lorvinoDescriptor,
            ActionLogFieldValues action,
            ObjectLogFieldValues @object,
            TriggerLogFieldValues trigger)
        {
            // Each With step is applied to the entry returned by the previous one.
            return structuredLogging
                .CreateLogEntry(action, @object, trigger)
                .WithDetailedLorvinoInfo(lorvinoDescriptor)
                .WithLorvinoIds(lorvinoDescriptor)
                .WithFeature(FeatureLogFieldValues.Privacy);
        }
    }
}
