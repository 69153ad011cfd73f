namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Extracts thumbnails of presentations (only injected by the first commit).
    /// </summary>
    public interface IThumbnailExtractor
    {
    }
}
