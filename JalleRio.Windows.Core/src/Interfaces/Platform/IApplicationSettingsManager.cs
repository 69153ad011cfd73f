namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// The program's settings file (only registered by the first commit).
    /// </summary>
    public interface IApplicationSettingsManager
    {
    }
}
