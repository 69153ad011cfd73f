using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Core.Interfaces;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The home screen: one page at a time (the list of presentations by default, the settings,
    /// details of a presentation) beside a sidebar with the filter list. Selecting a filter lists
    /// the presentations it lets through; no selection lists the synced presentations.
    /// </summary>
    public abstract class HomeViewModel : Conductor<IConductorItemViewModel>.Collection.OneActive,
        IHomeViewModel, IUploadBlocked, ISyncedLorvinoCountDisplayer, ILocalLorvinoCountDisplayer, IFilterViewModel
    {
        private readonly IDefaultContentViewModel defaultContentViewModel;
        private readonly IUserAuthenticator userAuthenticator;
        private readonly ILorvinoFilterProvider lorvinoFilterProvider;
        private readonly ISettingsViewModel settingsViewModel;
        private readonly List<IDisposable> subscriptions;
        private bool isSidebarOpen;
        private bool isCreatingLorvinoEnabled;
        private bool isWaitingForLogout;
        private bool isResettingFilter;

        protected HomeViewModel(
            IDefaultContentViewModel defaultContentViewModel,
            IUserAuthenticator userAuthenticator,
            IHomeScreenLoggingHelper homeScreenLoggingHelper,
            IUriNavigator uriNavigator,
            ITranslationManager translationManager,
            ILorvinoStore lorvinoStore,
            ILorvinoDescriptorSyncManager lorvinoDescriptorSyncManager,
            ILorvinoFilterProvider lorvinoFilterProvider,
            ISearchTextProvider searchTextProvider,
            ILorvinoFilterListViewModel lorvinoFilterListViewModel,
            ISettingsViewModel settingsViewModel,
            IPreferencesDataStorage preferencesDataStorage,
            ISyncManager syncManager,
            IProductCapabilities productCapabilities)
        {
            this.defaultContentViewModel = defaultContentViewModel;
            this.userAuthenticator = userAuthenticator;
            this.lorvinoFilterProvider = lorvinoFilterProvider;
            this.settingsViewModel = settingsViewModel;
            Filters = lorvinoFilterListViewModel;
            Header = searchTextProvider;

            subscriptions = new List<IDisposable>
            {
                Filters.OnPropertyChanges(filters => filters.SelectedFilter).DistinctUntilChanged().Subscribe(HandleSelectedFilterChanged),
                Filters.OnPropertyChanges(filters => filters.IsLoadingFolders).Subscribe(_ => NotifyOfPropertyChange(nameof(LoadingProgressForSidebar))),
                lorvinoFilterProvider.FilterChanged.Subscribe(HandleFilterChanged)
            };
        }

        public ILorvinoFilterListViewModel Filters { get; }

        /// <summary>
        /// True while the sidebar's folders are loading; the view shows a progress meanwhile.
        /// </summary>
        public bool LoadingProgressForSidebar => Filters.IsLoadingFolders;

        /// <summary>
        /// The header above the page: what is listed, the search box and the sync status.
        /// </summary>
        public ISearchTextProvider Header { get; }

        public ISettingsViewModel SettingsViewModel => settingsViewModel;

        public bool IsSidebarOpen
        {
            get => isSidebarOpen;
            set => Set(ref isSidebarOpen, value);
        }

        public IObservable<bool> IsSidebarOpenObservable => this.OnPropertyChanges(home => home.IsSidebarOpen);

        public bool IsCreatingLorvinoEnabled
        {
            get => isCreatingLorvinoEnabled;
            set => Set(ref isCreatingLorvinoEnabled, value);
        }

        public bool IsWaitingForLogout
        {
            get => isWaitingForLogout;
            private set => Set(ref isWaitingForLogout, value);
        }

        /// <summary>
        /// True while the synced presentations are listed: no filter selected, no search running
        /// and the list shown.
        /// </summary>
        public virtual bool IsSyncedPrezisNodeSelected => Filters.SelectedFilter == null
                                                          && !lorvinoFilterProvider.CurrentFilter.IsSearching
                                                          && IsDefaultViewModel(ActiveItem);

        public int SyncedLorvinoCount { get; set; }

        public int OwnedSyncedLorvinoCount { get; set; }

        public int SharedSyncedLorvinoCount { get; set; }

        public void ToggleSidebar()
        {
            IsSidebarOpen = !IsSidebarOpen;
        }

        public void ActivateViewModel(IConductorItemViewModel viewModel)
        {
            ActivateItemAsync(viewModel).Forget();
        }

        public void ActivateDefaultContentViewModel()
        {
            ActivateViewModel(defaultContentViewModel);
        }

        public void ShowSettings()
        {
            ActivateViewModel(settingsViewModel);
        }

        public bool IsDefaultViewModel(IConductorItemViewModel viewModel)
        {
            return viewModel != null && ReferenceEquals(viewModel, defaultContentViewModel);
        }

        /// <summary>
        /// Signs the user out; <see cref="IsWaitingForLogout"/> is true meanwhile.
        /// </summary>
        public async void Logout()
        {
            if (IsWaitingForLogout)
            {
                return;
            }

            IsWaitingForLogout = true;
            try
            {
                ResetFilter();
                await userAuthenticator.LogoutAsync();
            }
            finally
            {
                IsWaitingForLogout = false;
            }
        }

        public void ShowSyncedPrezis()
        {
            SyncedPrezisSelected();
        }

        /// <summary>
        /// The synced presentations node was chosen: the filter and the search are cleared and the
        /// list is shown.
        /// </summary>
        public virtual void SyncedPrezisSelected()
        {
            ResetFilter();
            ActivateDefaultContentViewModel();
            NotifyOfPropertyChange(nameof(IsSyncedPrezisNodeSelected));
        }

        public virtual void Dispose()
        {
            subscriptions.DisposeAll();
            subscriptions.Clear();
        }

        /// <summary>
        /// The filter list's selection changed: the list is shown with the new filter.
        /// </summary>
        protected virtual void HandleSelectedFilterChanged(ILorvinoFilterViewModel filter)
        {
            if (filter == null)
            {
                lorvinoFilterProvider.ShowSyncedPrezis();
            }
            else
            {
                lorvinoFilterProvider.ChangeFilter(filter.Filter, filter.Name);
            }

            if (!isResettingFilter)
            {
                ActivateDefaultContentViewModel();
            }
        }

        /// <summary>
        /// Clears the filter selection and the search, without changing the page shown.
        /// </summary>
        protected void ResetFilter()
        {
            isResettingFilter = true;
            try
            {
                Filters.SelectedFilter = null;
                lorvinoFilterProvider.ShowSyncedPrezis();
            }
            finally
            {
                isResettingFilter = false;
            }
        }

        /// <summary>
        /// A filter the selected entry did not set (a fallback to the synced list) clears the
        /// selection; a search keeps it.
        /// </summary>
        private void HandleFilterChanged(LorvinoFilter filter)
        {
            if (!filter.IsSearching && Filters.SelectedFilter != null && filter != Filters.SelectedFilter.Filter)
            {
                ResetFilter();
            }

            NotifyOfPropertyChange(nameof(IsSyncedPrezisNodeSelected));
        }

        /// <summary>
        /// Runs after a page has been shown.
        /// </summary>
        protected virtual void AfterActivationProcessed(IConductorItemViewModel item)
        {
        }

        protected override void OnActivationProcessed(IConductorItemViewModel item, bool success)
        {
            base.OnActivationProcessed(item, success);
            if (success)
            {
                NotifyOfPropertyChange(nameof(IsSyncedPrezisNodeSelected));
                AfterActivationProcessed(item);
            }
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            ActivateDefaultContentViewModel();
        }
    }
}
