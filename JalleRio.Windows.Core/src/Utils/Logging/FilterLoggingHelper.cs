using JalleRio.Windows.Core.Interfaces.Logging;

namespace JalleRio.Windows.Core.Utils.Logging
{
    /// <summary>
    /// No filter change is logged through it.
    /// </summary>
    public class FilterLoggingHelper : IFilterLoggingHelper
    {
    }
}
