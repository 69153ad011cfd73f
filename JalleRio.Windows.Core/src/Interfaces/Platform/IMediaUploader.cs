namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Uploads the media of presentations (only injected by the first commit).
    /// </summary>
    public interface IMediaUploader
    {
    }
}
