/*
 * A mergeable menu with a header and a read-only observable list of items, whose Update takes
 * another menu of the same interface.
 */
using Caliburn.Micro;
using Lorvino.Pitch.ViewModels.Menu;
using System.Collections.ObjectModel;

namespace Lorvino.Pitch.Interfaces.Menu
{
    public interface IPitchMenu : IPitchMergeableItem, INotifyPropertyChangedEx
    {
        string Header { get; }

        ReadOnlyObservableCollection<IPitchMenuItem> MenuItems { get; }

        void Update(IPitchMenu menu);
    }
}
