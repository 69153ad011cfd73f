namespace JalleRio.Windows.Core.Interfaces.Logging
{
    /// <summary>
    /// The home screen's state as logged (only injected by the first commit).
    /// </summary>
    public interface IHomeScreenStateProvider
    {
    }
}
