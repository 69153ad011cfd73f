namespace JalleRio.Windows.Desktop.Interfaces
{
    /// <summary>
    /// What the main shell shows while the program starts.
    /// </summary>
    public interface ISplashScreenViewModel
    {
    }
}
