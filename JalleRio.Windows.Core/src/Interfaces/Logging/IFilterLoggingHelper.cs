namespace JalleRio.Windows.Core.Interfaces.Logging
{
    /// <summary>
    /// Logs filter changes of the home screen (only injected by the first commit).
    /// </summary>
    public interface IFilterLoggingHelper
    {
    }
}
