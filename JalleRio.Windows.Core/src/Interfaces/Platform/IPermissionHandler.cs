using JalleRio.Windows.Common.Logging.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Decides which features the user may use on a presentation.
    /// </summary>
    public interface IPermissionHandler
    {
        /// <summary>
        /// False for a feature that has no permission rule.
        /// </summary>
        bool IsFeatureAllowed(LorvinoFeatureName featureName, LorvinoDescriptor lorvinoDescriptor);
    }
}
