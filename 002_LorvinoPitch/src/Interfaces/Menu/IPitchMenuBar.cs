/*
 * Exposes a bar's menus as a read-only observable collection with property change notification.
 */
using Caliburn.Micro;
using System.Collections.ObjectModel;

namespace Lorvino.Pitch.Interfaces.Menu
{
    public interface IPitchMenuBar : INotifyPropertyChangedEx
    {
        ReadOnlyObservableCollection<IPitchMenu> Menus { get; }
    }
}
