using JalleRio.Windows.Common.Interfaces;

namespace JalleRio.Windows.Core.Utils.Platform
{
    /// <summary>
    /// Injected by the first commit, which calls nothing on it.
    /// </summary>
    public class CustomIntervalFormatter : ICustomIntervalFormatter
    {
    }
}
