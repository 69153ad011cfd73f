using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Core.Models.Lorvino
{
    /// <summary>
    /// Adds a presentation's identity and state to structured log entries.
    /// </summary>
    public static class LorvinoDescriptorLogExtensions
    {
        /// <summary>
        /// Adds the local id and, once the presentation is online, its online id.
        /// </summary>
        public static IStructuredLogEntry WithLorvinoIds(this IStructuredLogEntry entry, LorvinoDescriptor lorvinoDescriptor)
        {
            if (lorvinoDescriptor == null)
            {
                return entry;
            }

            entry = entry.WithConditionalStringField("lorvino_lid", lorvinoDescriptor.Lid?.Value);
            return lorvinoDescriptor.Oid.IsValid() ? entry.AddField("lorvino_oid", lorvinoDescriptor.Oid.Value) : entry;
        }

        /// <summary>
        /// Adds where the presentation lives, who may see and edit it and its schema version.
        /// </summary>
        public static IStructuredLogEntry WithDetailedLorvinoInfo(this IStructuredLogEntry entry, LorvinoDescriptor lorvinoDescriptor)
        {
            if (lorvinoDescriptor == null)
            {
                return entry;
            }

            return entry
                .AddField("is_local", lorvinoDescriptor.IsCurrentlyLocal().ToYesOrNoLogFieldValues())
                .AddField("is_downloaded", lorvinoDescriptor.IsDownloaded.ToYesOrNoLogFieldValues())
                .AddField("can_edit", lorvinoDescriptor.CanEdit.ToYesOrNoLogFieldValues())
                .AddField("privacy_level", lorvinoDescriptor.PrivacyLevel)
                .WithConditionalStringField("schema_version", lorvinoDescriptor.SchemaVersion);
        }

        /// <summary>
        /// A share-via-link entry caused by the user.
        /// </summary>
        public static IStructuredLogEntry CreateLinkLog(
            this IStructuredLogging structuredLogging,
            LorvinoDescriptor lorvinoDescriptor,
            ActionLogFieldValues action,
            ObjectLogFieldValues @object)
        {
            return structuredLogging
                .CreateLogEntry(action, @object, TriggerLogFieldValues.UserAction)
                .WithDetailedLorvinoInfo(lorvinoDescriptor)
                .WithLorvinoIds(lorvinoDescriptor)
                .WithFeature(FeatureLogFieldValues.Share);
        }
    }
}
