/*
 * Backs one presentation card on the home screen and adds Pitch-specific commands, texts and state
 * handling to LorvinoCardViewModel. The constructor builds every card command up front. Opening
 * resolves ILorvinoOpener only when it runs. Each menu item is a FunctionalityCommand made by Item
 * from a translation key and an action, and most of those actions start asynchronous work without
 * awaiting it. A Ctrl press flips IsDisplayingHiddenFunctionalities, and the context-menu flag
 * raises notifications for several dependent names so the view refreshes them together. SyncResult
 * drops a Cancelled value while the editor is open, and portable export runs a dialog and then a
 * save prompt before anything is written.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using Caliburn.Micro;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.IO;
using Lorvino.Pitch.Interfaces.Lorvino;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.Models.Enums;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.IO;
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
        /// <summary>
        /// This is also handed to the base constructor, but it is kept here for the card's own sync
        /// texts and for every menu command that Item builds.
        /// </summary>
        private readonly ITranslationManager translationManager;
        private readonly IPitchPreferencesDataStorage preferencesDataStorage;
        /// <summary>
        /// A single option view model, which PresentOptions wraps in a one-item collection.
        /// </summary>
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

            // Each run inverts the flag, and the property's setter raises the change notification,
            // so the hidden menu entries appear on one press and disappear on the next.
            CtrlPressedCommand = new SimpleCommand(() => { IsDisplayingHiddenFunctionalities = !IsDisplayingHiddenFunctionalities; });

            // The card's double-click and Enter, then its menu items.
            OpenCommand = new SimpleCommand(() => IoC.Get<ILorvinoOpener>().OpenLorvinoDescriptor(LorvinoDescriptor));
            // Preview, present-with-notes, present-live and delete pass the card itself, while the
            // other items pass only LorvinoDescriptor.
            PreviewCommand = Item<IPitchLorvinoOpener>("LorvinoCardPreviewMenuItem", opener => opener.OpenLorvinoInPreviewMode(this));
            PresentWithNotesCommand = Item<IPitchLorvinoOpener>("PresenterViewButton", opener => opener.PresentLorvinoWithNotes(this));
            // The task from StartLiveLorvinoAsync is handed to Forget rather than awaited, so the
            // command's action returns at once; Dashboard is passed as the upsell source.
            PresentLiveCommand = Item<IPitchLorvinoOpener>("LorvinoCardPresentLiveMenuItem",
                opener => opener.StartLiveLorvinoAsync(this, UpsellDialogSource.Dashboard).Forget());
            ShareCommand = Item<ILorvinoShareFunctionality>("LorvinoCardShareMenuItem",
                share => share.ShareLorvinoAsync(LorvinoDescriptor).Forget());
            ShareViaLinkCommand = Item<ILorvinoShareViaLinkFunctionality>("LorvinoCardShareViaLinkMenuItem",
                share => share.ShareViaLinkAsync(LorvinoDescriptor).Forget());
            PrivacyCommand = Item<ILorvinoPrivacyFunctionality>("LorvinoCardPrivacyMenuItem",
                privacy => privacy.PrivacySettingAsync(LorvinoDescriptor).Forget());
            ExportToPdfCommand = Item<IPdfFileExporter>("LorvinoCardExportToPdfMenuItem",
                exporter => exporter.ExportToPdf(LorvinoDescriptor));
            // This goes through ExportToPortableAsync below, so the export dialog and the file
            // prompt both run before the functionality is called.
            ExportToPortableCommand = Item<IPortableFunctionality>("LorvinoCardExportToPortableMenuItem",
                portable => ExportToPortableAsync(portable).Forget());
            ExportToPbizCommand = Item<IPbizFileExporter>("LorvinoCardExportToPbizMenuItem",
                exporter => exporter.ExportToPbizAsync(LorvinoDescriptor).Forget());
            MakeACopyCommand = Item<ILorvinoCopier>("LorvinoCardMakeACopyMenuItem",
                copier => copier.MakeACopyAsync(LorvinoDescriptor).Forget());
            DeleteCommand = Item<ILorvinoRemover>("LorvinoCardDeleteMenuItem", remover => remover.DeleteLorvinoAsync(this).Forget());
        }

        /// <summary>
        /// Unlike the other commands this one has a setter, so it can be replaced after
        /// construction.
        /// </summary>
        public SimpleCommand CtrlPressedCommand { get; set; }

        /// <summary>
        /// Opens the presentation in the editor.
        /// </summary>
        public SimpleCommand OpenCommand { get; }

        public FunctionalityCommand<IPitchLorvinoOpener> PreviewCommand { get; }

        public FunctionalityCommand<IPitchLorvinoOpener> PresentWithNotesCommand { get; }

        /// <summary>
        /// Offers the upsell instead when the licence does not include live presenting.
        /// </summary>
        public FunctionalityCommand<IPitchLorvinoOpener> PresentLiveCommand { get; }

        public FunctionalityCommand<ILorvinoShareFunctionality> ShareCommand { get; }

        public FunctionalityCommand<ILorvinoShareViaLinkFunctionality> ShareViaLinkCommand { get; }

        public FunctionalityCommand<ILorvinoPrivacyFunctionality> PrivacyCommand { get; }

        public FunctionalityCommand<IPdfFileExporter> ExportToPdfCommand { get; }

        /// <summary>
        /// Asks, in the export dialog, for which systems, then where the portable files go.
        /// </summary>
        public FunctionalityCommand<IPortableFunctionality> ExportToPortableCommand { get; }

        /// <summary>
        /// The diagnostic package, offered only while the hidden functions are shown.
        /// </summary>
        public FunctionalityCommand<IPbizFileExporter> ExportToPbizCommand { get; }

        public FunctionalityCommand<ILorvinoCopier> MakeACopyCommand { get; }

        public FunctionalityCommand<ILorvinoRemover> DeleteCommand { get; }

        private bool isDisplayingHiddenFunctionalities;

        /// <summary>
        /// The backing field starts false, so a new card begins with the hidden functions off; the
        /// property is virtual, so a subclass can change how the flag is read or set.
        /// </summary>
        public virtual bool IsDisplayingHiddenFunctionalities
        {
            get { return isDisplayingHiddenFunctionalities; }
            set
            {
                // Assigning the current value again returns early and raises no notification.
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
        /// The setter returns early on an unchanged value. Otherwise it stores the value and raises
        /// change for its own name and three more property names, so bindings on thumbnail blur,
        /// hover actions and progress re-read whenever the menu opens or closes.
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

        /// <summary>
        /// Always false for this card type.
        /// </summary>
        public override bool IsOlderVersionDownloaded
        {
            get { return false; }
        }

        /// <summary>
        /// True only when the descriptor's privacy level is Discoverable; any other level hides the
        /// label. The level is read on each get.
        /// </summary>
        public override bool IsDiscoverableLablelVisible
        {
            get
            {
                return LorvinoDescriptor.PrivacyLevel == DesktopPrivacyLevel.Discoverable;
            }
        }

        /// <summary>
        /// Mirrors the base class's CanExport value.
        /// </summary>
        public override bool IsExportableToPortable
        {
            get { return CanExport; }
        }

        /// <summary>
        /// Both sync texts come from Pitch translation keys.
        /// </summary>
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
            // A new collection holding the one injected option is built on every read, so each
            // read returns a different instance.
            get { return new ObservableCollection<IPresenterViewOptionViewModel>(new[] { presenterViewOptionViewModel }); }
        }

        public override SyncResult SyncResult
        {
            get { return base.SyncResult; }
            set
            {
                // A Cancelled result that arrives while the editor is open is dropped and the
                // previous result stays. With IsEditorOpened true, assigning Cancelled leaves
                // SyncResult unchanged; with the editor closed, the value is stored. Every other
                // value is passed to the base.
                if (value == SyncResult.Cancelled && IsEditorOpened)
                {
                    return;
                }

                base.SyncResult = value;
            }
        }

        /// <summary>
        /// Binds this card and the translation manager to a text key and an action on T; T must be
        /// a reference type.
        /// </summary>
        private FunctionalityCommand<T> Item<T>(string textKey, Action<T> run)
            where T : class
        {
            return new FunctionalityCommand<T>(this, translationManager, textKey, run);
        }

        /// <summary>
        /// The portable files are written into the folder of the file name the user picks.
        /// </summary>
        private async Task ExportToPortableAsync(IPortableFunctionality portableFunctionality)
        {
            // The dialog's result carries whether export was chosen and the target types used
            // further down.
            var result = await IoC.Get<IDialogDisplayer>().ShowExportPresentationDialogAsync(LorvinoDescriptor);
            // When export was not selected, no save prompt appears and path stays null; otherwise
            // the descriptor's title is passed to the prompt for the main window.
            var path = result.IsExportSelected
                ? IoC.Get<IViewManager>().PromptUserFileSaveSelection(WindowId.MainWindow, null, LorvinoDescriptor.Title)
                : null;
            // A null or empty path ends the export with nothing written.
            if (!string.IsNullOrEmpty(path))
            {
                // Only the folder of the picked file is used: choosing C:\Decks\Talk.x gives
                // C:\Decks, and the file name is discarded.
                await portableFunctionality.ExportToPortable(LorvinoDescriptor, result.TargetTypes, Path.GetDirectoryName(path), false);
            }
        }
    }
}
