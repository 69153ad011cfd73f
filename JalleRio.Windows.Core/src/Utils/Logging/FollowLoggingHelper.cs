using JalleRio.Windows.Common.Logging.Interfaces;

namespace JalleRio.Windows.Core.Utils.Logging
{
    /// <summary>
    /// Only handed on to the presentation opener; nothing is logged through it.
    /// </summary>
    public class FollowLoggingHelper : IFollowLoggingHelper
    {
    }
}
