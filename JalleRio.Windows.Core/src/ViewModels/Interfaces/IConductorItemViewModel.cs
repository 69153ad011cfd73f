using Caliburn.Micro;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// A page that a conductor shows one at a time.
    /// </summary>
    public interface IConductorItemViewModel : IScreen
    {
    }
}
