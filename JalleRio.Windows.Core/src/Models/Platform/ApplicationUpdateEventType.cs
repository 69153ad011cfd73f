namespace JalleRio.Windows.Core.Models.Platform
{
    /// <summary>
    /// The step an application update is in.
    /// </summary>
    public enum ApplicationUpdateEventType
    {
        DownloadStarted,
        Download,
        InstallStarted,
        Install,
        Installed
    }
}
