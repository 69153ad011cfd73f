namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Whether the user's presentations were loaded once (only injected by the first commit).
    /// </summary>
    public interface IUserLorvinoFirstLoadingStatus
    {
    }
}
