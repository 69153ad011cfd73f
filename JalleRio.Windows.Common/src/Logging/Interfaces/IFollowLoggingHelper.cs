namespace JalleRio.Windows.Common.Logging.Interfaces
{
    /// <summary>
    /// The first commit only hands this helper on to the presentation opener and calls none of its
    /// members.
    /// </summary>
    public interface IFollowLoggingHelper
    {
    }
}
