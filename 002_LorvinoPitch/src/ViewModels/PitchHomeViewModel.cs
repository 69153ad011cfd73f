/*
 * Drives the home screen by switching the active content between the default content view and a
 * details view. It feeds the filter-derived "synced prezis selected" flag back to bindings. It
 * keeps two settings in step with outside state: the sidebar open state is restored from
 * preferences and saved when it changes, and the create flag follows the connection status.
 * Subscriptions and the filter list CollectionChanged handler are set up in the constructor and
 * released in Dispose.
 */
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.ViewModels;
using JalleRio.Windows.Common.Core.Interfaces;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Filter;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;

namespace Lorvino.Pitch.ViewModels
{
    public class PitchHomeViewModel : HomeViewModel, IPitchHomeViewModel
    {
        /// <summary>
        /// Span passed to ThrottleIfNeeded on the sidebar stream before each save to preferences.
        /// </summary>
        private static readonly TimeSpan SidebarStateThrottlingTimeSpan = TimeSpan.FromSeconds(1);
        private readonly IPitchLorvinoFilterListViewModel lorvinoFilterListViewModel;
        private readonly IPitchPreferencesDataStorage preferencesDataStorage;
        private readonly IDefaultContentViewModel defaultContentViewModel;
        private readonly ILorvinoDetailsViewModel lorvinoDetailsViewModel;
        private readonly IStructuredLogging structuredLogging;
        private readonly I18n i18n;
        private readonly ILorvinoDescriptorFilter lorvinoDescriptorFilter;
        private readonly ILorvinoFilterProvider lorvinoFilterProvider;
        /// <summary>
        /// Holds both Rx subscriptions so Dispose can release them together.
        /// </summary>
        private readonly List<IDisposable> subscriptions;

        public PitchHomeViewModel(
            IDefaultContentViewModel defaultContentViewModel,
            IUserAuthenticator userAuthenticator,
            IHomeScreenLoggingHelper homeScreenLoggingHelper,
            IUriNavigator uriNavigator,
            ITranslationManager translationManager,
            ILorvinoStore lorvinoStore,
            ILorvinoDescriptorSyncManager lorvinoDescriptorSyncManager,
            ILorvinoFilterProvider lorvinoFilterProvider,
            ISearchTextProvider searchTextProvider,
            IPitchLorvinoFilterListViewModel lorvinoFilterListViewModel,
            ISettingsViewModel settingsViewModel,
            IPitchPreferencesDataStorage preferencesDataStorage,
            IConnectionHealthChecker connectionHealthChecker,
            ISyncManager syncManager,
            ILorvinoDetailsViewModel lorvinoDetailsViewModel,
            I18n i18n,
            IStructuredLogging structuredLogging,
            IProductCapabilities productCapabilities,
            ILorvinoDescriptorFilter lorvinoDescriptorFilter) : base(
            defaultContentViewModel,
            userAuthenticator,
            homeScreenLoggingHelper,
            uriNavigator,
            translationManager,
            lorvinoStore,
            lorvinoDescriptorSyncManager,
            lorvinoFilterProvider,
            searchTextProvider,
            lorvinoFilterListViewModel,
            settingsViewModel,
            preferencesDataStorage,
            syncManager,
            productCapabilities)
        {
            this.lorvinoFilterListViewModel = lorvinoFilterListViewModel;
            this.preferencesDataStorage = preferencesDataStorage;
            this.lorvinoDetailsViewModel = lorvinoDetailsViewModel;
            this.i18n = i18n;
            this.structuredLogging = structuredLogging;
            this.lorvinoDescriptorFilter = lorvinoDescriptorFilter;
            this.lorvinoFilterProvider = lorvinoFilterProvider;
            this.defaultContentViewModel = defaultContentViewModel;

            // Restored here, before the save subscription below exists.
            IsSidebarOpen = preferencesDataStorage.IsSidebarOpened();

            // The connection stream starts with the current IsOnline value and then follows
            // StatusChanged. The sidebar stream writes each observed IsSidebarOpen value back to
            // preferences.
            subscriptions = new List<IDisposable>
            {
                connectionHealthChecker.StatusChanged
                    .StartWith(connectionHealthChecker.IsOnline)
                    .Subscribe(isOnline => IsCreatingLorvinoEnabled = isOnline),
                this.OnPropertyChanges(x => x.IsSidebarOpen)
                    .ThrottleIfNeeded(SidebarStateThrottlingTimeSpan)
                    .Subscribe(isOpened => preferencesDataStorage.SaveSidebarState(isOpened))
            };

            // Read directly as well; StartWith above also supplies the current value when the
            // subscription is made.
            IsCreatingLorvinoEnabled = connectionHealthChecker.IsOnline;
            // Lets a folder added in rename mode open the sidebar; this handler is detached in
            // Dispose.
            lorvinoFilterListViewModel.CollectionChanged += FilterCollectionChanged;
        }

        /// <summary>
        /// True when the base reports the node selected or the details view is the active item, and
        /// only while no filter is selected. For example, with details open and SelectedFilter null
        /// this is true; with any filter selected it is false.
        /// </summary>
        public override bool IsSyncedPrezisNodeSelected => (base.IsSyncedPrezisNodeSelected || ActiveItem == lorvinoDetailsViewModel)
                                                           && Filters.SelectedFilter == null;

        public override void Dispose()
        {
            base.Dispose();

            // Disposed and cleared, so the sidebar state is no longer saved and the create flag no
            // longer follows the connection.
            subscriptions.DisposeAll();
            subscriptions.Clear();
            // Detaching keeps the filter list from calling into this disposed view model.
            lorvinoFilterListViewModel.CollectionChanged -= FilterCollectionChanged;
        }

        /// <summary>
        /// Logs the open, may switch the filter so the card belongs to the current list, then
        /// starts loading details and activates the details view.
        /// </summary>
        public void ShowDetails(ILorvinoCardViewModel lorvinoCardViewModel)
        {
            structuredLogging
                .CreateLogEntry(ActionLogFieldValues.UserActionOpen, ObjectLogFieldValues.LorvinoDetails,
                    TriggerLogFieldValues.UserInput)
                .WithLorvinoIds(lorvinoCardViewModel.LorvinoDescriptor)
                .Log();

            // Outside a search, a card hidden by the current filter makes the provider switch to
            // synced prezis.
            if (!lorvinoFilterProvider.CurrentFilter.IsSearching &&
                !lorvinoDescriptorFilter.IsLorvinoVisible(lorvinoCardViewModel.LorvinoDescriptor, lorvinoFilterProvider.CurrentFilter))
            {
                lorvinoFilterProvider.ShowSyncedPrezis();
            }

            // The caption is read after any switch above, so it names the filter now in force, or
            // the search results text while searching. Forget leaves loading running while
            // activation proceeds at once.
            lorvinoDetailsViewModel
                .LoadLorvinoAsync(lorvinoCardViewModel,
                    lorvinoFilterProvider.CurrentFilter.IsSearching
                        ? i18n.SearchResults.Value
                        : lorvinoFilterProvider.GetSelectedFilterName().Value)
                .Forget();

            ActivateViewModel(lorvinoDetailsViewModel);
        }

        public void HideDetails()
        {
            // Returns early when details are not showing, so no close entry is logged and the
            // active item is left alone.
            if (!lorvinoDetailsViewModel.IsActive)
            {
                return;
            }

            structuredLogging.Log(ActionLogFieldValues.UserActionClose, ObjectLogFieldValues.LorvinoDetails);
            ActivateViewModel(defaultContentViewModel);
        }

        public override void SyncedPrezisSelected()
        {
            base.SyncedPrezisSelected();
            // After the base handling, raises change notices for these two properties of the
            // filter list so its bindings re-read them.
            lorvinoFilterListViewModel.NotifyOfPropertyChange(nameof(IPitchLorvinoFilterListViewModel.SelectedLorvinoOwnershipFilter));
            lorvinoFilterListViewModel.NotifyOfPropertyChange(nameof(IPitchLorvinoFilterListViewModel.SelectedFolder));
        }

        private void FilterCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add actions are handled; removals, moves and resets are ignored.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // A folder added while renaming, with the sidebar closed, triggers ToggleSidebar.
                // Any resulting change to IsSidebarOpen is then saved through the subscription.
                if (e.NewItems.OfType<LorvinoFilterViewModelFolder>().Any(x => x.IsRenaming) && !IsSidebarOpen)
                {
                    ToggleSidebar();
                }
            }
        }

        protected override void HandleSelectedFilterChanged(ILorvinoFilterViewModel filter)
        {
            base.HandleSelectedFilterChanged(filter);
            // IsSyncedPrezisNodeSelected depends on Filters.SelectedFilter, so it is re-announced
            // whenever the selection changes.
            NotifyOfPropertyChange(()=> IsSyncedPrezisNodeSelected);
        }

        protected override void AfterActivationProcessed(IConductorItemViewModel item)
        {
            // Activating any item other than the default content or details view resets the
            // filter. For example, activating settings resets it, but opening details keeps it.
            if (!IsDefaultViewModel(item) && item != lorvinoDetailsViewModel)
            {
                ResetFilter();
            }
        }
    }
}
