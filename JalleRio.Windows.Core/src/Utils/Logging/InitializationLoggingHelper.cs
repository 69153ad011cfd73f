using JalleRio.Windows.Core.Interfaces.Logging;

namespace JalleRio.Windows.Core.Utils.Logging
{
    /// <summary>
    /// No start-up step is logged through it.
    /// </summary>
    public class InitializationLoggingHelper : IInitializationLoggingHelper
    {
    }
}
