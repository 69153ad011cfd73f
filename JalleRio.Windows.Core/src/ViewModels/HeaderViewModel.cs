using System;
using System.Reactive;
using System.Reactive.Subjects;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The home screen's header: the name of what is listed, the search box and the sync status.
    /// Typing in the search box searches the presentations of the current filter.
    /// </summary>
    public abstract class HeaderViewModel : ViewModelBase, IHeaderViewModel, ISearchTextProvider, IDisposable
    {
        private readonly IAppDependentI18n appDependentI18n;
        private readonly ILorvinoFilterProvider lorvinoFilterProvider;
        private readonly Subject<Unit> searchFocusRequested = new Subject<Unit>();
        private readonly IDisposable filterSubscription;
        private string searchText;

        protected HeaderViewModel(
            IAppDependentI18n appDependentI18n,
            ILorvinoStore lorvinoStore,
            IFilterLoggingHelper filterLoggingHelper,
            ISyncStatusViewModel syncStatusViewModel,
            IHomeScreenStateProvider homeScreenStateProvider,
            ILorvinoFilterProvider lorvinoFilterProvider,
            IProductCapabilities productCapabilities)
        {
            this.appDependentI18n = appDependentI18n;
            this.lorvinoFilterProvider = lorvinoFilterProvider;
            SyncStatusViewModel = syncStatusViewModel;
            filterSubscription = lorvinoFilterProvider.FilterChanged.Subscribe(HandleFilterChanged);
        }

        public ISyncStatusViewModel SyncStatusViewModel { get; }

        /// <summary>
        /// What is listed: the search results or the selected filter's name.
        /// </summary>
        public I18nString Title => lorvinoFilterProvider.CurrentFilter.IsSearching
            ? appDependentI18n.I18n.SearchResults
            : lorvinoFilterProvider.GetSelectedFilterName();

        /// <summary>
        /// True when a folder's presentations are listed.
        /// </summary>
        public virtual bool IsInFolderLabelVisible => !string.IsNullOrEmpty(lorvinoFilterProvider.CurrentFilter.Fid);

        public string SearchText
        {
            get => searchText;
            set
            {
                if (Set(ref searchText, value))
                {
                    lorvinoFilterProvider.Search(value);
                }
            }
        }

        /// <summary>
        /// Emits when the search box should take the keyboard focus.
        /// </summary>
        public IObservable<Unit> SearchFocusRequested => searchFocusRequested;

        public void FocusSearchText()
        {
            searchFocusRequested.OnNext(Unit.Default);
        }

        public void ClearSearch()
        {
            SearchText = string.Empty;
        }

        public virtual void Dispose()
        {
            filterSubscription.Dispose();
            searchFocusRequested.OnCompleted();
        }

        private void HandleFilterChanged(LorvinoFilter filter)
        {
            // A filter change from elsewhere (e.g. the synced node) may have ended the search.
            if (!string.Equals(searchText ?? string.Empty, filter.SearchText ?? string.Empty, StringComparison.Ordinal))
            {
                searchText = filter.SearchText;
                NotifyOfPropertyChange(nameof(SearchText));
            }

            NotifyOfPropertyChange(nameof(Title));
            NotifyOfPropertyChange(nameof(IsInFolderLabelVisible));
        }
    }
}
