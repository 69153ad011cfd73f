/*
 * Tracks one presentation's card state from observable streams and re-raises the computed
 * properties the view binds to. The constructor subscribes to child-window open and close events
 * filtered to this presentation's editor window, to the descriptor's sync-start and sync-event
 * streams, and to changes of its IsDownloaded flag, moving each onto the UI scheduler before any
 * property is set. Sync start sets IsSyncing; each sync event clears it and stores the result, and
 * the two together drive the progress indicator and the tooltip. Derived classes supply the
 * context-menu flag, the tooltip texts and the portable-export check.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Models.Enums;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Models.Sync;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The card of one presentation in the home screen's list: its descriptor, whether the filter
    /// shows it, whether its editor is open and how its last synchronisation went.
    /// </summary>
    public abstract class LorvinoCardViewModel : ViewModelBase, ILorvinoCardViewModel, IPresentationStatusViewModel, IExportStatusViewModel, IDisposable
    {
        /// <summary>
        /// Disposed and cleared together in Dispose; the sync-event subscription is kept apart in
        /// its own field.
        /// </summary>
        private readonly List<IDisposable> subscriptions;
        private readonly IPermissionHandler permissionHandler;
        private LorvinoDescriptor lorvinoDescriptor;
        private IDisposable syncEventSubscription;
        /// <summary>
        /// Starts true so a new card is shown until the filter or search sets it otherwise.
        /// </summary>
        private bool isVisible = true;
        private bool isEditorOpened;
        private bool isMouseOver;
        private bool isSyncing;
        /// <summary>
        /// With IsSyncing false, this starting value gives a null tooltip and no progress
        /// indicator.
        /// </summary>
        private SyncResult syncResult = SyncResult.NoSyncNeeded;
        private FunctionalityProgressState exportState;

        protected LorvinoCardViewModel(
            LorvinoDescriptor lorvinoDescriptor,
            ILorvinoThumbnailLoader lorvinoThumbnailLoader,
            IPermissionHandler permissionHandler,
            IHomeScreenLoggingHelper homeScreenLoggingHelper,
            ICustomIntervalFormatter customIntervalFormatter,
            IConnectionHealthChecker connectionHealthChecker,
            ISyncManager syncManager,
            IChildWindowStatusMonitor childWindowStatusMonitor,
            ITranslationManager translationManager,
            ILocalizationManager localizationManager,
            IFolderStore folderStore,
            ISchedulerHelper schedulerHelper,
            ILocalCancellationCoordinator cancellationCoordinatorForExit,
            IProductCapabilities productCapabilities)
        {
            // The sync-start and IsDownloaded subscriptions below read the constructor argument,
            // and the sync-event one reads the property once, so all stay tied to this descriptor
            // if the property is later replaced; IsEditorWindow, by contrast, reads the property
            // on every window event.
            LorvinoDescriptor = lorvinoDescriptor;
            this.permissionHandler = permissionHandler;
            subscriptions = new List<IDisposable>
            {
                childWindowStatusMonitor.ChildWindowOpened
                    .Where(IsEditorWindow)
                    .ObserveOn(schedulerHelper.UIScheduler)
                    .Subscribe(_ => IsEditorOpened = true),
                childWindowStatusMonitor.ChildWindowClosed
                    .Where(IsEditorWindow)
                    .ObserveOn(schedulerHelper.UIScheduler)
                    .Subscribe(_ => IsEditorOpened = false),
                lorvinoDescriptor.LorvinoState.SyncStarted
                    .ObserveOn(schedulerHelper.UIScheduler)
                    .Subscribe(_ => IsSyncing = true),
                lorvinoDescriptor.OnPropertyChanges(descriptor => descriptor.IsDownloaded)
                    .ObserveOn(schedulerHelper.UIScheduler)
                    .Subscribe(_ => NotifyOfDownloadStateChange())
            };
            syncEventSubscription = SubscribeToSyncEvents(schedulerHelper);
        }

        public LorvinoDescriptor LorvinoDescriptor
        {
            get => lorvinoDescriptor;
            set => Set(ref lorvinoDescriptor, value);
        }

        /// <summary>
        /// False when the current filter or search hides the card.
        /// </summary>
        public bool IsVisible
        {
            get => isVisible;
            set => Set(ref isVisible, value);
        }

        public bool IsEditorOpened
        {
            get => isEditorOpened;
            private set
            {
                if (Set(ref isEditorOpened, value))
                {
                    // CanExport reads IsEditorOpened, so opening or closing this presentation's
                    // editor window re-raises it.
                    NotifyOfPropertyChange(nameof(CanExport));
                }
            }
        }

        public bool IsMouseOver
        {
            get => isMouseOver;
            set
            {
                if (Set(ref isMouseOver, value))
                {
                    // Both properties raised here also read IsContextMenuVisible, whose changes
                    // are not raised by this setter.
                    NotifyOfPropertyChange(nameof(IsThumbnailBlurred));
                    NotifyOfPropertyChange(nameof(IsMouseOverOrContextMenuVisibleAndAnyEditorActionAvailable));
                }
            }
        }

        /// <summary>
        /// True while the presentation is being synchronised.
        /// </summary>
        public bool IsSyncing
        {
            get => isSyncing;
            set
            {
                if (Set(ref isSyncing, value))
                {
                    // IsProgressVisible and SyncTooltipText both read IsSyncing, so both follow
                    // the start and end of a sync.
                    NotifyOfPropertyChange(nameof(IsProgressVisible));
                    NotifyOfPropertyChange(nameof(SyncTooltipText));
                }
            }
        }

        public virtual SyncResult SyncResult
        {
            get => syncResult;
            set
            {
                if (Set(ref syncResult, value))
                {
                    // Only the tooltip reads SyncResult; IsProgressVisible does not depend on it.
                    NotifyOfPropertyChange(nameof(SyncTooltipText));
                }
            }
        }

        public FunctionalityProgressState ExportState
        {
            get => exportState;
            set => Set(ref exportState, value);
        }

        public abstract bool IsContextMenuVisible { get; set; }

        public abstract bool IsOlderVersionDownloaded { get; }

        public abstract bool IsDiscoverableLablelVisible { get; }

        public abstract bool IsExportableToPortable { get; }

        /// <summary>
        /// Export needs the presentation on this computer and its editor closed.
        /// </summary>
        public bool CanExport => LorvinoDescriptor.IsDownloaded && !IsEditorOpened;

        /// <summary>
        /// A copy needs the presentation on this computer and the user's permission to copy it.
        /// </summary>
        public bool CanMakeACopy => LorvinoDescriptor.IsDownloaded && permissionHandler.IsFeatureAllowed(LorvinoFeatureName.Copy, LorvinoDescriptor);

        public bool IsThumbnailBlurred => IsMouseOver || IsContextMenuVisible;

        /// <summary>
        /// Example: hovering a card whose descriptor has CanEdit false gives false, so no editor
        /// actions are offered even while blurred.
        /// </summary>
        public bool IsMouseOverOrContextMenuVisibleAndAnyEditorActionAvailable => (IsMouseOver || IsContextMenuVisible) && LorvinoDescriptor.CanEdit;

        /// <summary>
        /// Example: a sync running while the context menu is open gives false, so the menu hides
        /// the progress indicator.
        /// </summary>
        public bool IsProgressVisible => IsSyncing && !IsContextMenuVisible;

        /// <summary>
        /// The tooltip of the sync icon: uploading, or the failure.
        /// </summary>
        public string SyncTooltipText => IsSyncing
            ? SyncTooltipUploadText
            : SyncResult == SyncResult.Failed ? UploadFailedSyncingText : null;

        /// <summary>
        /// Used while IsSyncing is true whatever SyncResult holds; when idle, Failed gives
        /// UploadFailedSyncingText and any other result gives a null tooltip.
        /// </summary>
        protected abstract string SyncTooltipUploadText { get; }

        protected abstract string UploadFailedSyncingText { get; }

        public virtual void Dispose()
        {
            // The null-conditional, the reset to null and the Clear below mean a second Dispose
            // call disposes nothing again.
            syncEventSubscription?.Dispose();
            syncEventSubscription = null;
            subscriptions.DisposeAll();
            subscriptions.Clear();
        }

        /// <summary>
        /// The actions that need the presentation on this computer.
        /// </summary>
        private void NotifyOfDownloadStateChange()
        {
            // Raised whenever the descriptor's IsDownloaded changes, so the export and copy
            // actions follow a finished or removed download without other prompting.
            NotifyOfPropertyChange(nameof(CanExport));
            NotifyOfPropertyChange(nameof(CanMakeACopy));
            NotifyOfPropertyChange(nameof(IsExportableToPortable));
        }

        private bool IsEditorWindow(WindowId windowId)
        {
            // Compares with the editor window id built from the presentation's Lid, so only this
            // presentation's editor window changes IsEditorOpened.
            return windowId == WindowId.CreateLorvinoWindowId(LorvinoDescriptor.Lid);
        }

        private IDisposable SubscribeToSyncEvents(ISchedulerHelper schedulerHelper)
        {
            // Every sync event ends the syncing state, whatever its result, and then stores that
            // result; a Failed event therefore leaves the failure tooltip showing until the next
            // sync starts.
            return LorvinoDescriptor.LorvinoState.SyncEvents
                .ObserveOn(schedulerHelper.UIScheduler)
                .Subscribe(syncEvent =>
                {
                    // Cleared before SyncResult is set, so SyncTooltipText may be raised twice and
                    // the last raise carries the final text.
                    IsSyncing = false;
                    SyncResult = syncEvent.Result;
                });
        }
    }
}
