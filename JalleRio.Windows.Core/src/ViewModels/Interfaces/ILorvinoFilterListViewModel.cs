using Caliburn.Micro;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The filter list of the home screen's sidebar; no selection means the synced presentations.
    /// </summary>
    public interface ILorvinoFilterListViewModel : IObservableCollection<ILorvinoFilterViewModel>
    {
        ILorvinoFilterViewModel SelectedFilter { get; set; }

        bool IsLoadingFolders { get; }
    }
}
