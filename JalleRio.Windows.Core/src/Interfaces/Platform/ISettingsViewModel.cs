using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// The settings screen, one of the home screen's pages.
    /// </summary>
    public interface ISettingsViewModel : IConductorItemViewModel, IApplicationUpdateStatus
    {
        bool IsCheckForUpdatesEnabled { get; }
    }
}
