/*
 * A filter list that is itself an observable collection of filter view models, with a separately
 * selected ownership filter and selected folder.
 */
using Caliburn.Micro;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Pitch.Interfaces.ViewModels
{
    public interface IPitchLorvinoFilterListViewModel : ILorvinoFilterListViewModel, IObservableCollection<ILorvinoFilterViewModel>
    {
        ILorvinoFilterViewModel SelectedLorvinoOwnershipFilter { get; set; }
        
        ILorvinoFilterViewModel SelectedFolder { get; set; }
    }
}
