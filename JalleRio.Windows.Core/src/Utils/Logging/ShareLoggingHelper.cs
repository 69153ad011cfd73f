using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Utils.Logging
{
    public class ShareLoggingHelper : IShareLoggingHelper
    {
        private readonly IStructuredLogging structuredLogging;

        public ShareLoggingHelper(IStructuredLogging structuredLogging)
        {
            this.structuredLogging = structuredLogging;
        }

        /// <summary>
        /// Logged like the share dialog's other entries (presentation details and ids, share
        /// feature), with the chosen online privacy level when there is one and, as the status,
        /// whether the collaborator list loaded.
        /// </summary>
        public void LogShareDialogLoad(LorvinoDescriptor lorvinoDescriptor, OnlinePrivacyLevels? onlinePrivacyLevel, bool isCollaboratorListLoadSucceeded)
        {
            var entry = structuredLogging
                .CreateLogEntry(ActionLogFieldValues.Show, ObjectLogFieldValues.PitchShareDialog, TriggerLogFieldValues.ScreenOpening)
                .WithDetailedLorvinoInfo(lorvinoDescriptor)
                .WithLorvinoIds(lorvinoDescriptor)
                .WithFeature(FeatureLogFieldValues.Share);

            if (onlinePrivacyLevel.HasValue)
            {
                entry = entry.AddField("online_privacy_level", onlinePrivacyLevel.Value);
            }

            entry.LogWithStatus(isCollaboratorListLoadSucceeded);
        }
    }
}
