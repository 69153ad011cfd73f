namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// A resource handler that also needs the view model of the editor it serves.
    /// </summary>
    public interface IResourceHandler<in TViewModel>
    {
        void SetLorvinoViewModel(TViewModel viewModel);
    }
}
