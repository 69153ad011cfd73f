using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// The page the home screen shows by default: the list of presentations.
    /// </summary>
    public interface IDefaultContentViewModel : IConductorItemViewModel
    {
    }
}
