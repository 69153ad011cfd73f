using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Logging
{
    public interface IShareLoggingHelper
    {
        /// <summary>
        /// Logs that the share dialog of the presentation was loaded.
        /// </summary>
        void LogShareDialogLoad(LorvinoDescriptor lorvinoDescriptor, OnlinePrivacyLevels? onlinePrivacyLevel, bool isCollaboratorListLoadSucceeded);
    }
}
