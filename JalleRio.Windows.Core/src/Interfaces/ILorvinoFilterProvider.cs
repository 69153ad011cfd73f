using System;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// The filter the home screen's presentation list is shown with.
    /// </summary>
    public interface ILorvinoFilterProvider
    {
        LorvinoFilter CurrentFilter { get; }

        /// <summary>
        /// The new <see cref="CurrentFilter"/> after each change.
        /// </summary>
        IObservable<LorvinoFilter> FilterChanged { get; }

        /// <summary>
        /// Switches to the filter that shows the synced presentations.
        /// </summary>
        void ShowSyncedPrezis();

        /// <summary>
        /// Switches to the filter chosen in the filter list (the search is cleared);
        /// <paramref name="filterName"/> is what <see cref="GetSelectedFilterName"/> then returns.
        /// </summary>
        void ChangeFilter(LorvinoFilter filter, I18nString filterName);

        /// <summary>
        /// Searches the presentations of the current filter; null or empty ends the search.
        /// </summary>
        void Search(string searchText);

        I18nString GetSelectedFilterName();
    }
}
