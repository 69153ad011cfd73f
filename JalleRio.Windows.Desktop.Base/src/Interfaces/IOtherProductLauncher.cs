namespace JalleRio.Windows.Desktop.Interfaces
{
    /// <summary>
    /// Opens another product of the family (or its web dashboard) for a link.
    /// </summary>
    public interface IOtherProductLauncher
    {
        void OpenOtherAppOrWebDashboard(string url);
    }
}
