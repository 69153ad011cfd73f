using JalleRio.Windows.Core.Interfaces.Lorvino;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// The first commit only injects it (into the application finalizer) and asks it nothing.
    /// </summary>
    public class UserLorvinoFirstLoadingStatus : IUserLorvinoFirstLoadingStatus
    {
    }
}
