namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Locates the resources downloaded to the user's cache.
    /// </summary>
    public interface ICachedResourceLocator : IResourceLocator
    {
    }
}
