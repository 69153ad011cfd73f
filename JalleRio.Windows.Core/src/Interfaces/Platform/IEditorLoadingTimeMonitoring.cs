namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Measures how long the editor takes to load (only injected by the first commit).
    /// </summary>
    public interface IEditorLoadingTimeMonitoring
    {
    }
}
