namespace JalleRio.Windows.Core.Interfaces.Logging
{
    /// <summary>
    /// Logs the use of the filter list (only injected by the first commit).
    /// </summary>
    public interface ILorvinoFilterListLoggingHelper
    {
    }
}
