namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Helps uploading inserted media (only injected by the first commit).
    /// </summary>
    public interface IMediaUploadUtility
    {
    }
}
