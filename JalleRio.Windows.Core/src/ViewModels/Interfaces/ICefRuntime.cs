namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The embedded browser runtime: started once at application start, shut down at exit.
    /// </summary>
    public interface ICefRuntime
    {
        void Initialize();

        void Shutdown();
    }
}
