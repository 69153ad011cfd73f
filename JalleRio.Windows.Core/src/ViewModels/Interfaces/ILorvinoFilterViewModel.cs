using System.ComponentModel;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// An entry of the home screen's filter list: an ownership filter or a folder.
    /// </summary>
    public interface ILorvinoFilterViewModel : INotifyPropertyChanged
    {
        I18nString Name { get; }

        /// <summary>
        /// The filter the presentation list is shown with when this entry is selected.
        /// </summary>
        LorvinoFilter Filter { get; }
    }
}
