using JalleRio.Windows.Core.Interfaces.Platform;

namespace Lorvino.Pitch.Utils.Interfaces
{
    /// <summary>
    /// The app's settings manager.
    /// </summary>
    public interface IPitchApplicationSettingsManager : IApplicationSettingsManager
    {
    }
}
