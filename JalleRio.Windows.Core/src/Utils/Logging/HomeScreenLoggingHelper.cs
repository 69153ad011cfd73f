using JalleRio.Windows.Core.Interfaces.Logging;

namespace JalleRio.Windows.Core.Utils.Logging
{
    /// <summary>
    /// No home screen action is logged through it.
    /// </summary>
    public class HomeScreenLoggingHelper : IHomeScreenLoggingHelper
    {
    }
}
