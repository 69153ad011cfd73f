/*
 * Builds structured log entries for sharing actions on an item, adding the action, object and
 * trigger values, the item's detailed info and ids, and the Share feature tag.
 */
using Lorvino.Pitch.Models.Enums;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Models.Lorvino;

namespace Lorvino.Pitch.Utils
{
    public static class PitchRevocableLinkLogExtensions
    {
        /// <summary>
        /// Link and share entries differ only by the action, object and trigger values the caller
        /// passes.
        /// </summary>
        public static IStructuredLogEntry CreateLinkLog(
            this IStructuredLogging structuredLogging,
            LorvinoDescriptor lorvinoDescriptor,
            ActionLogFieldValues action,
            ObjectLogFieldValues @object,
            TriggerLogFieldValues trigger)
        {
            return structuredLogging
                .CreateLogEntry(action, @object, trigger)
                .WithDetailedLorvinoInfo(lorvinoDescriptor)
                .WithLorvinoIds(lorvinoDescriptor)
                .WithFeature(FeatureLogFieldValues.Share);
        }

        /// <summary>
        /// Runs the same chain as CreateLinkLog, also tagged Share, so the two methods add the same
        /// fields for the same arguments.
        /// </summary>
        public static IStructuredLogEntry CreateShareLog(
            this IStructuredLogging structuredLogging,
            LorvinoDescriptor lorvinoDescriptor,
            ActionLogFieldValues action,
            ObjectLogFieldValues @object,
            TriggerLogFieldValues trigger)
        {
            return structuredLogging
                .CreateLogEntry(action, @object, trigger)
                .WithDetailedLorvinoInfo(lorvinoDescriptor)
                .WithLorvinoIds(lorvinoDescriptor)
                .WithFeature(FeatureLogFieldValues.Share);
        }
    }
}
