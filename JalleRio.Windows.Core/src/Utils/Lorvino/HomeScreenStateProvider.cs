using JalleRio.Windows.Core.Interfaces.Logging;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// The first commit only injects it (into the filter provider and the header) and asks it
    /// nothing; the home screen's state comes from the filter provider itself.
    /// </summary>
    public class HomeScreenStateProvider : IHomeScreenStateProvider
    {
    }
}
