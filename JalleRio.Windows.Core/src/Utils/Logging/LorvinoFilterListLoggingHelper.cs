using JalleRio.Windows.Core.Interfaces.Logging;

namespace JalleRio.Windows.Core.Utils.Logging
{
    /// <summary>
    /// No use of the filter list is logged through it.
    /// </summary>
    public class LorvinoFilterListLoggingHelper : ILorvinoFilterListLoggingHelper
    {
    }
}
