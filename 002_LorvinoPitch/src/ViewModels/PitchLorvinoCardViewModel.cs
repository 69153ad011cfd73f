using System;
using System.Collections.ObjectModel;
using Caliburn.Micro;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.ViewModels;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Core.ViewModels;

namespace Lorvino.Pitch.ViewModels
{
    /// <summary>
    /// Home screen card for a presentation, adding Pitch texts, the hidden-functions toggle and its
    /// own sync result handling to LorvinoCardViewModel.
    /// </summary>
    public class PitchLorvinoCardViewModel : LorvinoCardViewModel
    {
        private readonly ITranslationManager translationManager;
        private readonly IPitchPreferencesDataStorage preferencesDataStorage;
        private readonly IPresenterViewOptionViewModel presenterViewOptionViewModel;

        public PitchLorvinoCardViewModel(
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
            IPitchPreferencesDataStorage preferencesDataStorage,
            IPresenterViewOptionViewModel presenterViewOptionViewModel,
            IProductCapabilities productCapabilities)
            : base(
                lorvinoDescriptor,
                lorvinoThumbnailLoader,
                permissionHandler,
                homeScreenLoggingHelper,
                customIntervalFormatter,
                connectionHealthChecker,
                syncManager,
                childWindowStatusMonitor,
                translationManager,
                localizationManager,
                folderStore,
                schedulerHelper,
                cancellationCoordinatorForExit,
                productCapabilities)
        {
            this.translationManager = translationManager;
            this.preferencesDataStorage = preferencesDataStorage;
            this.presenterViewOptionViewModel = presenterViewOptionViewModel;

            // Each invocation flips the flag, so pressing Ctrl twice hides the extra functions
            // again.
            CtrlPressedCommand = new SimpleCommand(() => { IsDisplayingHiddenFunctionalities = !IsDisplayingHiddenFunctionalities; });
        }

        public SimpleCommand CtrlPressedCommand { get; set; }

        private bool isDisplayingHiddenFunctionalities;

        public virtual bool IsDisplayingHiddenFunctionalities
        {
            get { return isDisplayingHiddenFunctionalities; }
            set
            {
                if (value.Equals(isDisplayingHiddenFunctionalities))
                {
                    return;
                }

                isDisplayingHiddenFunctionalities = value;
                NotifyOfPropertyChange("IsDisplayingHiddenFunctionalities");
            }
        }

        private bool isContextMenuVisible;

        /// <summary>
        /// The other notified properties depend on whether the menu is open, so bindings to them
        /// must be told to re-read whenever it changes.
        /// </summary>
        public override bool IsContextMenuVisible
        {
            get { return isContextMenuVisible; }

            set
            {
                if (isContextMenuVisible == value)
                {
                    return;
                }

                isContextMenuVisible = value;
                NotifyOfPropertyChange("IsContextMenuVisible");
                NotifyOfPropertyChange("IsThumbnailBlurred");
                NotifyOfPropertyChange("IsMouseOverOrContextMenuVisibleAndAnyEditorActionAvailable");
                NotifyOfPropertyChange("IsProgressVisible");
            }
        }

        public override bool IsOlderVersionDownloaded
        {
            // Always false for this card type, whatever has been downloaded.
            get { return false; }
        }

        public override bool IsDiscoverableLablelVisible
        {
            get
            {
                return LorvinoDescriptor.PrivacyLevel == DesktopPrivacyLevel.Discoverable;
            }
        }

        public override bool IsExportableToPortable
        {
            get { return CanExport; }
        }

        protected override string SyncTooltipUploadText
        {
            get { return translationManager.GetTranslation("PitchLorvinoCardSyncToolTipUpload"); }
        }

        protected override string UploadFailedSyncingText
        {
            get { return translationManager.GetTranslation("PitchLorvinoCardUploadFailed"); }
        }

        public ObservableCollection<IPresenterViewOptionViewModel> PresentOptions
        {
            // A new single-item collection is built on every read, so bindings get a fresh
            // instance each time and changes to it are not kept.
            get { return new ObservableCollection<IPresenterViewOptionViewModel>(new[] { presenterViewOptionViewModel }); }
        }

        public override SyncResult SyncResult
        {
            get { return base.SyncResult; }
            set
            {
                // While the editor is open a Cancelled result is dropped and the previous sync
                // result remains; every other value, including Cancelled with no editor open, is
                // passed on.
                if (value == SyncResult.Cancelled && IsEditorOpened)
                {
                    return;
                }

                base.SyncResult = value;
            }
        }
    }
}
