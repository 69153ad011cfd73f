namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Sends crash reports (only registered by the first commit).
    /// </summary>
    public interface ICrashReporting
    {
    }
}
