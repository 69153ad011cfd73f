namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// Creates the dialog view models the framework shows.
    /// </summary>
    public interface IViewModelFactory
    {
        /// <summary>
        /// Creates a view model of type <typeparamref name="TViewModel"/> from the container.
        /// </summary>
        TViewModel Create<TViewModel>();
    }
}
