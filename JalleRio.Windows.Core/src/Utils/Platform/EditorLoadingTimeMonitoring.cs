using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Core.Utils.Platform
{
    /// <summary>
    /// Injected by the first commit, which calls nothing on it.
    /// </summary>
    public class EditorLoadingTimeMonitoring : IEditorLoadingTimeMonitoring
    {
    }
}
