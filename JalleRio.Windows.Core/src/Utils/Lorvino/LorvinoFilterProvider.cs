using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Holds the home screen's filter: the entry chosen in the filter list (at first the synced
    /// presentations) and, while the user searches, a search within that entry. Observers get
    /// the home screen's state (list or search results) on each change of it.
    /// </summary>
    public abstract class LorvinoFilterProvider : ILorvinoFilterProvider, IObservable<HomeScreenState>, IDisposable
    {
        private readonly IAppDependentI18n appDependentI18n;
        private readonly Subject<LorvinoFilter> filterChanged = new Subject<LorvinoFilter>();
        private readonly BehaviorSubject<HomeScreenState> homeScreenState = new BehaviorSubject<HomeScreenState>(HomeScreenState.LorvinoList);
        private readonly object gate = new object();
        private LorvinoFilter selectedFilter;
        private I18nString selectedFilterName;
        private LorvinoFilter currentFilter;

        protected LorvinoFilterProvider(
            IHomeScreenStateProvider homeScreenStateProvider,
            IFilterLoggingHelper filterLoggingHelper,
            IAppDependentI18n appDependentI18n)
        {
            this.appDependentI18n = appDependentI18n;
            selectedFilter = currentFilter = CreateSyncedLorvinosFilter();
            selectedFilterName = appDependentI18n.SyncedPrezisFilterName;
        }

        public LorvinoFilter CurrentFilter
        {
            get
            {
                lock (gate)
                {
                    return currentFilter;
                }
            }
        }

        public IObservable<LorvinoFilter> FilterChanged => filterChanged.AsObservable();

        public virtual void ShowSyncedPrezis()
        {
            ChangeFilter(CreateSyncedLorvinosFilter(), appDependentI18n.SyncedPrezisFilterName);
        }

        public virtual void ChangeFilter(LorvinoFilter filter, I18nString filterName)
        {
            // A filter that carries a search text is taken without it, so the list entry's own
            // filter object is never changed.
            var chosen = filter.IsSearching
                ? new LorvinoFilter { LorvinoListView = filter.LorvinoListView, Fid = filter.Fid }
                : filter;
            lock (gate)
            {
                selectedFilter = chosen;
                selectedFilterName = filterName;
            }

            Publish(chosen);
        }

        /// <summary>
        /// The search runs within the entry chosen last; an empty text goes back to that entry.
        /// </summary>
        public virtual void Search(string searchText)
        {
            LorvinoFilter filter;
            lock (gate)
            {
                filter = string.IsNullOrEmpty(searchText)
                    ? selectedFilter
                    : new LorvinoFilter
                    {
                        LorvinoListView = selectedFilter.LorvinoListView,
                        Fid = selectedFilter.Fid,
                        SearchText = searchText
                    };
            }

            Publish(filter);
        }

        /// <summary>
        /// The name of the entry chosen last, also while searching.
        /// </summary>
        public virtual I18nString GetSelectedFilterName()
        {
            lock (gate)
            {
                return selectedFilterName;
            }
        }

        public IDisposable Subscribe(IObserver<HomeScreenState> observer)
        {
            return homeScreenState.DistinctUntilChanged().Subscribe(observer);
        }

        public virtual void Dispose()
        {
            filterChanged.OnCompleted();
            homeScreenState.OnCompleted();
            filterChanged.Dispose();
            homeScreenState.Dispose();
        }

        private static LorvinoFilter CreateSyncedLorvinosFilter()
        {
            return new LorvinoFilter { LorvinoListView = LorvinoListView.SyncedLorvinoList };
        }

        private void Publish(LorvinoFilter filter)
        {
            lock (gate)
            {
                currentFilter = filter;
            }

            filterChanged.OnNext(filter);
            homeScreenState.OnNext(filter.IsSearching ? HomeScreenState.SearchResults : HomeScreenState.LorvinoList);
        }
    }
}
