namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Answers the presenter page and its assets from the local editor files.
    /// </summary>
    public interface IPresenterViewLoader : IResourceHandler
    {
    }
}
