using JalleRio.Windows.Core.Interfaces.Logging;

namespace JalleRio.Windows.Core.Utils.Logging
{
    /// <summary>
    /// No sign-in event is logged through it.
    /// </summary>
    public class LoginLoggingHelper : ILoginLoggingHelper
    {
    }
}
