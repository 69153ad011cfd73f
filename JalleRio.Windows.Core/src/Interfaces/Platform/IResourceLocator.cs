namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Locates the program's resource folders (templates …).
    /// </summary>
    public interface IResourceLocator
    {
    }
}
