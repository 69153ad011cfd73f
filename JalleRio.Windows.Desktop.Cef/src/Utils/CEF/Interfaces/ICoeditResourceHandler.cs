namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Answers the editor's co-editing requests.
    /// </summary>
    public interface ICoeditResourceHandler : IResourceHandler
    {
    }
}
