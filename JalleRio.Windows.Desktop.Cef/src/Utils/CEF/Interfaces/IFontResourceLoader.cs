namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Answers the editor's font requests from the locally stored fonts.
    /// </summary>
    public interface IFontResourceLoader : IResourceHandler
    {
    }
}
