/*
 * Tracks connection and sync state for the home screen and turns it into one status text, plus the
 * flags that enable the manual sync button. Connection changes and the sync manager's start and
 * stop events both lead to UpdateSyncStatusUI, which recomputes the text and re-announces the
 * derived flags. The list-loading flag is set from outside and triggers the same refresh when it
 * changes. The derived flags hold no state and are recomputed on each read, so the view stays
 * current only while every input change is followed by UpdateSyncStatusUI.
 */
using System;
using System.Collections.Generic;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The sync status of the home screen: offline, loading the list, syncing or synced, and the
    /// manual sync button, enabled while online and idle.
    /// </summary>
    public abstract class SyncStatusViewModel : ViewModelBase, ISyncStatusViewModel
    {
        protected readonly I18n i18n;

        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly ISyncManager syncManager;
        private readonly List<IDisposable> subscriptions;
        private I18nString syncStatusText;
        /// <summary>
        /// Written only by the sync manager's status callback; the read-only property exposing it
        /// depends on UpdateSyncStatusUI for its change notification.
        /// </summary>
        private bool isLorvinoSyncInProgress;
        private bool isLorvinoListLoadingFromStore;

        protected SyncStatusViewModel(
            I18n i18n,
            IPreferencesDataStorage preferencesDataStorage,
            ICustomIntervalFormatter customIntervalFormatter,
            IConnectionHealthChecker connectionHealthChecker,
            ILorvinoDescriptorFilter lorvinoDescriptorFilter,
            ISyncManager syncManager,
            ISyncCommandList syncCommandList,
            IHomeScreenLoggingHelper homeScreenLoggingHelper,
            ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory)
        {
            this.i18n = i18n;
            this.connectionHealthChecker = connectionHealthChecker;
            this.syncManager = syncManager;
            // Both subscriptions stay open until Dispose. The connection event's value is ignored,
            // because IsOffline reads the checker's IsOnline again during the refresh. The sync
            // event's bool is stored before the refresh so that the refresh sees it.
            subscriptions = new List<IDisposable>
            {
                connectionHealthChecker.StatusChanged.Subscribe(_ => UpdateSyncStatusUI()),
                syncManager.SyncStatusChanged.Subscribe(inProgress =>
                {
                    isLorvinoSyncInProgress = inProgress;
                    UpdateSyncStatusUI();
                })
            };
            // Both flags are still false here, so the starting text is the offline or the synced
            // one unless an override chooses otherwise.
            UpdateSyncStatusText();
        }

        public bool IsOffline => !connectionHealthChecker.IsOnline;

        public bool IsLorvinoSyncInProgress => isLorvinoSyncInProgress;

        /// <summary>
        /// True while the presentation list is being read from this computer.
        /// </summary>
        public bool IsLorvinoListLoadingFromStore
        {
            get => isLorvinoListLoadingFromStore;
            set
            {
                // Refreshes only on an actual change, so setting the same value twice raises no
                // notifications.
                if (isLorvinoListLoadingFromStore != value)
                {
                    isLorvinoListLoadingFromStore = value;
                    UpdateSyncStatusUI();
                }
            }
        }

        public virtual bool IsSyncInProgress => IsLorvinoSyncInProgress || IsLorvinoListLoadingFromStore;

        /// <summary>
        /// For example, when online and not syncing but the list is still loading, this is false,
        /// because IsSyncInProgress also counts the loading.
        /// </summary>
        public bool IsManualSyncEnabled => !IsOffline && !IsSyncInProgress;

        public I18nString SyncStatusText
        {
            get => syncStatusText;
            set => Set(ref syncStatusText, value);
        }

        /// <summary>
        /// Starts a synchronisation of all presentations.
        /// </summary>
        public void Sync()
        {
            // A call made offline, during a sync or while the list loads does nothing.
            if (IsManualSyncEnabled)
            {
                syncManager.PerformSynchronization();
            }
        }

        /// <summary>
        /// Sets the status text; offline ranks first, then loading the list, then syncing.
        /// </summary>
        public virtual void UpdateSyncStatusText()
        {
            // The order sets priority: when offline while a sync runs, the offline text is still
            // shown, and loading the list wins over syncing.
            if (IsOffline)
            {
                SyncStatusText = i18n.OfflineStatusText;
            }
            else if (IsLorvinoListLoadingFromStore)
            {
                SyncStatusText = i18n.LoadingPresentationsStatusText;
            }
            else if (IsLorvinoSyncInProgress)
            {
                SyncStatusText = i18n.SyncInProgressStatusText;
            }
            else
            {
                SyncStatusText = i18n.SyncedStatusText;
            }
        }

        /// <summary>
        /// Refreshes the text and every state shown.
        /// </summary>
        public void UpdateSyncStatusUI()
        {
            UpdateSyncStatusText();
            NotifyOfPropertyChange(nameof(IsOffline));
            NotifyOfPropertyChange(nameof(IsLorvinoSyncInProgress));
            NotifyOfPropertyChange(nameof(IsSyncInProgress));
            NotifyOfPropertyChange(nameof(IsManualSyncEnabled));
        }

        public virtual void Dispose()
        {
            subscriptions.DisposeAll();
            subscriptions.Clear();
        }
    }
}
