namespace JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus
{
    /// <summary>
    /// Finds the view model that shows the status of the presentation with the given key.
    /// </summary>
    public interface ILorvinoStatusViewModelGetter<TViewModel, TKey>
    {
        /// <summary>
        /// The view model of that presentation, or default when there is none.
        /// </summary>
        TViewModel GetViewModel(TKey key);
    }
}
