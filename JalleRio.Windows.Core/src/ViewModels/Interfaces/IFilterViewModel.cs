using System.ComponentModel;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// Chooses which presentations the home screen lists.
    /// </summary>
    public interface IFilterViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Clears the folder filter and the search, so every synced presentation is listed.
        /// </summary>
        void ShowSyncedPrezis();
    }
}
