namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// The request handler of an editor browser, which also needs the editor's view model.
    /// </summary>
    public interface IEditorCefRequestHandler<in TEditorViewModel> : ICefRequestHandler
    {
        void SetEditorViewModel(TEditorViewModel editorViewModel);
    }
}
