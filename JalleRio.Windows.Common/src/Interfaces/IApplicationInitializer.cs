namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Prepares the app's services at start-up.
    /// </summary>
    public interface IApplicationInitializer
    {
        void Initialize();
    }
}
