using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// A page shown by a conductor, one at a time.
    /// </summary>
    public abstract class ConductorItemBase : ScreenBase, IConductorItemViewModel
    {
    }
}
