namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// Tells whether an application update has been installed and waits for a restart.
    /// </summary>
    public interface IApplicationUpdateStatus
    {
        bool IsUpdateInstalled { get; }
    }
}
