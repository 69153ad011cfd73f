/*
 * Acts as the view model behind a browser-hosted editor: it talks to the page by passing
 * NativeToJsApi calls to OnNext, and public methods such as HideLoadingScreen, UpdateTopMenu and
 * the SetPdfExport methods feed state back in. The constructor builds the top menu from an
 * embedded JSON resource plus native-only items, and HandleMenuItemClickAsync resolves those
 * native items before passing other ids to the page. EditorDisplayState and the visible dialogs
 * decide whether the load screen and thumbnail background show. PDF export, connection recovery
 * and a Bluetooth clicker session each run through Rx subjects and subscriptions. Dispose releases
 * menus, subscriptions and any session before the base dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Lorvino.Bluetooth.Base.Interfaces;
using Lorvino.Bluetooth.Base.Model.Enums;
using Lorvino.Bluetooth.Base.Model.NavigationCommands;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.Lorvino;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Enums;
using Lorvino.Pitch.Utils.Cef.Generated;
using Lorvino.Pitch.Utils.UI;
using Lorvino.Pitch.Utils.UI.JavascriptCallProcessors;
using Lorvino.Pitch.ViewModels.Dialogs;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Pitch.ViewModels
{
    /// <summary>
    /// Extends EditorViewModel and hands it the shared services; the other dependencies are kept
    /// here for menus, logging, scheduling and the Bluetooth clicker.
    /// </summary>
    public class PitchEditorViewModel : EditorViewModel, IPitchEditorViewModel
    {
        [NotNull]
        private readonly ITranslationManager translationManager;

        [NotNull]
        private readonly IPitchEditorClosingHandler editorClosingHandler;

        [NotNull]
        private readonly INewLorvinoCreator newLorvinoCreator;

        [NotNull]
        private readonly ILocalizationManager localizationManager;

        [NotNull]
        private readonly IConnectionHealthChecker connectionHealthChecker;

        [NotNull]
        private readonly IPitchDropDownMenuParser pitchDropDownMenuParser;

        [NotNull]
        private readonly ILorvinoShareViaLinkFunctionality shareViaLinkFunctionality;

        [NotNull]
        private readonly ISchedulerHelper schedulerHelper;

        [NotNull]
        private readonly IPitchOnboardingProvider onboardingProvider;

        [NotNull]
        private readonly IStructuredLogging structuredLogging;

        [NotNull]
        private readonly IBluetoothConnector bluetoothConnector;

        [NotNull]
        private readonly IPreferencesDataStorage preferencesDataStorage;

        /// <summary>
        /// Holds the subscriptions tied to the current LorvinoDescriptor.
        /// AfterLorvinoDescriptorChanged and Dispose empty it through
        /// DisposeDescriptorSubscriptions, so a replaced descriptor no longer raises Title changes.
        /// </summary>
        [NotNull]
        private readonly List<IDisposable> descriptorSubscriptions = new List<IDisposable>();

        /// <summary>
        /// Native menu items merged into the top menu; HandleMenuItemClickAsync searches here
        /// first. Only the constructor adds to it, so it stays empty unless creation is enabled.
        /// </summary>
        [NotNull]
        private readonly List<AdditionalPitchEditorMenuItem> additionalMenuItems = new List<AdditionalPitchEditorMenuItem>();

        [NotNull]
        private readonly TopMenu topMenu;

        [NotNull]
        private readonly PitchOpenedLorvinoWindowsDropDownMenu openedPrezisMenu;

        [NotNull]
        private readonly PitchDropDownHelpMenu helpMenu;

        /// <summary>
        /// Backs ShortcutsToSendToBrowserStream; each HandleSendKeyPressToBrowser call pushes one
        /// shortcut string.
        /// </summary>
        [NotNull]
        private readonly Subject<string> shortcutsToSendToBrowserSubject = new Subject<string>();

        [NotNull]
        private readonly Subject<Unit> focusRequestSubject = new Subject<Unit>();

        /// <summary>
        /// Subscriptions made in the constructor that live as long as the editor; Dispose releases
        /// them together.
        /// </summary>
        [NotNull]
        private readonly List<IDisposable> subscriptions;

        /// <summary>
        /// Not readonly because each subscription to StartPdfExport swaps in a fresh subject.
        /// SetPdfExportFinished and SetPdfExportError end the current one, after which further
        /// calls to it have no effect until the next export replaces it.
        /// </summary>
        [NotNull]
        private Subject<PdfExportProgress> pdfExportProgress = new Subject<PdfExportProgress>();

        /// <summary>
        /// Starts false and SetPdfExportInitialized sets it true; as a BehaviorSubject it hands its
        /// latest value to each new subscriber, so a late listener still learns the engine is
        /// ready.
        /// </summary>
        private readonly BehaviorSubject<bool> isPdfEngineInitialized = new BehaviorSubject<bool>(false);

        /// <summary>
        /// The current clicker session, or null when there is none; ConnectToBluetooth, Disconnect
        /// and Dispose dispose the old one before replacing or clearing it.
        /// </summary>
        [CanBeNull]
        private IBluetoothSession bluetoothSession;

        /// <summary>
        /// The last command passed to Navigate; ConnectToBluetooth drops incoming commands matching
        /// it, so a command sent from here is not acted on again.
        /// </summary>
        [CanBeNull]
        private NavigationCommand lastSentCommand;

        /// <summary>
        /// Name of the embedded resource the constructor reads for the initial menus.
        /// </summary>
        public const string InititalPitchMenuJsonPath = "ViewModels.initial-external-menus.json";

        public PitchEditorViewModel(
            [NotNull] ITranslationManager translationManager,
            [NotNull] IPitchEditorClosingHandler editorClosingHandler,
            [NotNull] IPitchDialogDisplayer dialogDisplayer,
            [NotNull] IViewManager viewManager,
            [NotNull] IConnectionHealthChecker connectionHealthChecker,
            [NotNull] IPitchDropDownMenuParser pitchDropDownMenuParser,
            [NotNull] IEmbeddedResourceManager embeddedResourceManager,
            [NotNull] INewLorvinoCreator newLorvinoCreator,
            [NotNull] IPitchDropDownMenuProvider pitchDropDownMenuProvider,
            [NotNull] ILocalizationManager localizationManager,
            [NotNull] ILorvinoShareViaLinkFunctionality shareViaLinkFunctionality,
            [NotNull] ISchedulerHelper schedulerHelper,
            [NotNull] IThumbnailImageCache thumbnailImageCache,
            [NotNull] IDialogStackViewModel dialogStackViewModel,
            [NotNull] IPitchOnboardingProvider onboardingProvider,
            [NotNull] IStructuredLogging structuredLogging,
            [NotNull] IBluetoothConnector bluetoothConnector,
            [NotNull] IPreferencesDataStorage preferencesDataStorage,
            [NotNull] IProductCapabilities productCapabilities)
            : base(
                translationManager,
                editorClosingHandler,
                dialogDisplayer,
                viewManager,
                connectionHealthChecker,
                thumbnailImageCache,
                dialogStackViewModel,
                schedulerHelper)
        {
            this.translationManager = translationManager;
            this.editorClosingHandler = editorClosingHandler;
            this.connectionHealthChecker = connectionHealthChecker;
            this.pitchDropDownMenuParser = pitchDropDownMenuParser;
            this.newLorvinoCreator = newLorvinoCreator;
            this.localizationManager = localizationManager;
            this.shareViaLinkFunctionality = shareViaLinkFunctionality;
            this.schedulerHelper = schedulerHelper;
            this.onboardingProvider = onboardingProvider;
            this.structuredLogging = structuredLogging;
            this.bluetoothConnector = bluetoothConnector;
            this.preferencesDataStorage = preferencesDataStorage;

            // Evaluated once in the constructor, so whether the new-item entry exists is fixed for
            // this editor's lifetime.
            if (productCapabilities.IsLorvinoCreationEnabledChanged.TakeFirstImmediatelyWithFallback(false))
            {
                var newMenu = new AdditionalPitchEditorMenuItem(
                    PitchEditorExtendableMenuBarIds.FileMenu,
                    "additional_new_lorvino",
                    translationManager.GetTranslation("PitchNewLorvinoMenuItem"),
                    () =>
                    {
                        newLorvinoCreator.LogSelectedFromMenu();
                        return newLorvinoCreator.CreateNewLorvinoAsync();
                    })
                {
                    // Starts out matching the current online status;
                    // SignalConnectionStateChangesToEditor later toggles it by the same menu and
                    // item id.
                    IsEnabled = connectionHealthChecker.IsOnline,
                    SeparatorPosition = PitchMenuItemSeparatorPosition.After
                };
                // Inserting at index 0 keeps this entry ahead of any other additional item.
                additionalMenuItems.Insert(0, newMenu);
            }

            // The menus are read and parsed before TopMenu is built, because TopMenu takes the
            // parsed result; UpdateTopMenu can replace them later.
            var initialMenusString = embeddedResourceManager.ReadResourceFile(InititalPitchMenuJsonPath);
            var parsedInitialMenus = pitchDropDownMenuParser.ParseInitialMenus(initialMenusString);

            openedPrezisMenu = pitchDropDownMenuProvider.CreateOpenLorvinoWindowsMenu(localizationManager.CurrentUICulture, true);
            helpMenu = pitchDropDownMenuProvider.CreateHelpMenu(localizationManager.CurrentUICulture);
            topMenu = new TopMenu(this, translationManager, parsedInitialMenus, additionalMenuItems, new List<BindableDropDownMenuBase>{openedPrezisMenu, helpMenu});

            // IsDisplayingThumbnailBackground depends on which dialogs are visible, so each change
            // to the dialog stack re-raises it.
            IDisposable isDlgDisposable = dialogStackViewModel
                .OnPropertyChanges(x => x.Dialogs)
                .Subscribe(_ => NotifyOfPropertyChange(() => IsDisplayingThumbnailBackground));

            subscriptions = new List<IDisposable>
            {
                isDlgDisposable
            };

            // Created last, after the menus and subscriptions, and given this editor.
            PresenterViewModel = new PresenterViewModel(this);
        }

        [NotNull]
        public IPresenterViewModel PresenterViewModel { get; }

        public IObservable<Unit> FocusRequested => focusRequestSubject;

        public IObservable<bool> IsPdfEngineInitialized => isPdfEngineInitialized;

        [NotNull]
        public virtual TopMenu TopMenu => topMenu;

        [CanBeNull]
        public string Title => LorvinoDescriptor?.Title;

        /// <summary>
        /// True for either of the two present opening modes; HandleUploadResults uses it to skip
        /// display changes for present-mode documents without a valid Oid.
        /// </summary>
        public override bool IsStartedInPresentMode => OpeningMode == LorvinoOpeningMode.Present || OpeningMode == LorvinoOpeningMode.PresentAndLorvinoEntranceAnimAllowed;

        public override EditorDisplayState EditorDisplayState
        {
            get
            {
                return base.EditorDisplayState;
            }

            // Both derived properties read EditorDisplayState, so they are raised here; without
            // this, bindings on the load screen and background would keep stale values.
            set
            {
                base.EditorDisplayState = value;
                NotifyOfPropertyChange(() => IsDisplayingLoadScreen);
                NotifyOfPropertyChange(() => IsDisplayingThumbnailBackground);
            }
        }

        /// <summary>
        /// Reports Unknown, one of the states IsDisplayingLoadScreen counts as loading.
        /// </summary>
        public override EditorDisplayState LorvinoLoadingDisplayState => EditorDisplayState.Unknown;

        /// <summary>
        /// These four states show the load screen. HideLoadingScreen moves only from Unknown to
        /// EditedLorvinoLoaded.
        /// </summary>
        public virtual bool IsDisplayingLoadScreen => (EditorDisplayState == EditorDisplayState.Unknown)
                                                      || (EditorDisplayState == EditorDisplayState.StartingOfflineLorvinoCreation)
                                                      || (EditorDisplayState == EditorDisplayState.LocalSaveFirstLoadingShown)
                                                      || (EditorDisplayState == EditorDisplayState.EditedLorvinoLoading);

        /// <summary>
        /// True while the load screen shows or while any of three dialog types is visible on the
        /// dialog stack.
        /// </summary>
        public virtual bool IsDisplayingThumbnailBackground => IsDisplayingLoadScreen
                                                               || DialogStackViewModel.IsDialogVisible<PitchConflictResolutionViewModel>()
                                                               || DialogStackViewModel.IsDialogVisible<PitchSaveLorvinoFailedBeforeReloadDialogViewModel>()
                                                               || DialogStackViewModel.IsDialogVisible<PitchSyncLorvinoFailedViewModel>();

        public void UpdateTopMenu([NotNull] DropDownMenu[] menus)
        {
            TopMenu.UpdateMenus(menus);
        }

        [NotNull]
        public async Task HandleMenuItemClickAsync([NotNull] string id) // NOSONAR
        {
            var selected = additionalMenuItems.FirstOrDefault(p => string.Equals(p.MenuItemId, id, StringComparison.OrdinalIgnoreCase));
            if (selected != null)
            {
                await selected.PerformActionAsync();
            }
            else
            {
                OnNext(NativeToJsApi.HandleDropDownMenuClick(id));
            }
        }

        [CanBeNull]
        public string GetShortcutText([CanBeNull] string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return null;
            }

            return string.Format($"{translationManager.GetTranslation("ControlKeyText")}+{key.ToUpperInvariant()}");
        }

        /// <summary>
        /// The other three loading states are left as they are, so a call during offline creation
        /// or local-save loading does not hide the screen.
        /// </summary>
        public virtual void HideLoadingScreen()
        {
            if (EditorDisplayState == EditorDisplayState.Unknown)
            {
                EditorDisplayState = EditorDisplayState.EditedLorvinoLoaded;
            }
        }

        public void HandleSendKeyPressToBrowser(string shortcut)
        {
            shortcutsToSendToBrowserSubject.OnNext(shortcut);
        }

        public IObservable<string> ShortcutsToSendToBrowserStream => shortcutsToSendToBrowserSubject;

        /// <summary>
        /// Returns before even the base handling when there is no descriptor or the template
        /// chooser is shown.
        /// </summary>
        public override void HandleConnectionRestored()
        {
            if (LorvinoDescriptor == null || LorvinoDescriptor.IsTemplateChooserVisible)
            {
                return;
            }

            base.HandleConnectionRestored();

            // Only editable documents without coedit reload. With a dialog open, the reload waits
            // for IsAnyDialogVisible to first turn false and then two seconds more on the timer
            // scheduler.
            if (!LorvinoDescriptor.LorvinoState.IsCoeditEnabled && LorvinoDescriptor.CanEdit)
            {
                var firstDialogClosed = this
                    .OnPropertyChanges(x => x.IsAnyDialogVisible)
                    .Where(visible => !visible)
                    .Take(1);

                var willReloadAfter = firstDialogClosed
                    .Delay(TimeSpan.FromSeconds(2), schedulerHelper.TimerScheduler);

                IDisposable disposable = willReloadAfter.Subscribe(_ => ReloadEditorWhenGoingOnline());

                // With no dialog open the reload runs at once, and the delayed subscription is
                // disposed first so it cannot start a second reload.
                if (!IsAnyDialogVisible)
                {
                    disposable.Dispose();
                    ReloadEditorWhenGoingOnline();
                }
            }
        }

        /// <summary>
        /// Tells the page the online state and enables or disables the native new-item entry, using
        /// the ids from the constructor, so that entry is clickable only while online.
        /// </summary>
        public override void SignalConnectionStateChangesToEditor(bool state)
        {
            base.SignalConnectionStateChangesToEditor(state);

            OnNext(NativeToJsApi.SetIsOnline(state));
            TopMenu.UpdateAdditionalMenuItemState(new[]
            {
                new TopMenuAdditionalItemStateSetter(PitchEditorExtendableMenuBarIds.FileMenu.Description(), "additional_new_lorvino", state)
            });
        }

        /// <summary>
        /// The page is told to close its session while BrowserUrl still holds the current page;
        /// only after the URL is cleared does the closing handler start the save before reload.
        /// </summary>
        public virtual void ReloadEditorWhenGoingOnline()
        {
            OnNext(NativeToJsApi.SignalCloseSession());
            BrowserUrl = "";
            editorClosingHandler.SaveBeforeReload();
        }

        /// <summary>
        /// Repeats only the save step, without signalling the page or clearing the URL again.
        /// </summary>
        public void RetrySaveBeforeReload()
        {
            editorClosingHandler.SaveBeforeReload();
        }

        /// <summary>
        /// Publishes to whichever subject the latest StartPdfExport subscription installed; before
        /// any export starts, the initial subject has no subscriber here.
        /// </summary>
        public void SetPdfExportProgress(int pagesProcessed, int pagesTotal)
        {
            pdfExportProgress.OnNext(new PdfExportProgress(pagesProcessed, pagesTotal));
        }

        public void SetPdfExportInitialized()
        {
            isPdfEngineInitialized.OnNext(true);
        }

        /// <summary>
        /// Sends the result bytes and then completes the stream, which ends that export for its
        /// subscriber.
        /// </summary>
        public void SetPdfExportFinished(byte[] result)
        {
            pdfExportProgress.OnNext(new PdfExportProgress(result));
            pdfExportProgress.OnCompleted();
        }

        /// <summary>
        /// Wraps the message in a plain Exception, so the subscriber gets OnError instead of
        /// completion.
        /// </summary>
        public void SetPdfExportError(string errorMessage)
        {
            pdfExportProgress.OnError(new Exception(errorMessage));
        }

        /// <summary>
        /// Allowed only when opened in Purchased mode; otherwise it throws at call time, before
        /// anything is subscribed. The returned observable is cold: nothing reaches the page until
        /// it is subscribed, and each subscription starts a new export.
        /// </summary>
        public IObservable<PdfExportProgress> StartPdfExport(bool linesVisible)
        {
            if (OpeningMode != LorvinoOpeningMode.Purchased)
            {
                throw new InvalidOperationException();
            }

            return Observable.Create<PdfExportProgress>(
                observer =>
                {
                    // This replaces the field that the SetPdfExport* callbacks publish to, so
                    // progress from this point on reaches only the newest subscriber. It is
                    // subscribed before the start command, so an early answer is not lost.
                    pdfExportProgress = new Subject<PdfExportProgress>();
                    var subscription = pdfExportProgress.Subscribe(observer);
                    OnNext(NativeToJsApi.StartPdfExport());
                    return subscription;
                });
        }

        /// <summary>
        /// Ends an ongoing remote presentation in the page before the base close work runs.
        /// </summary>
        public override void PerformActionBeforeClose() // NOSONAR - base method also has NoSonar
        {
            if (LorvinoDescriptor.LorvinoState.IsRemoteSessionOngoing)
            {
                OnNext(NativeToJsApi.EndRemotePresentation()); // NOSONAR Bug in SonarC# disallows to use 'base' in nested code
            }

            base.PerformActionBeforeClose();
        }

        public override void HandleSyncResults(SyncEvent syncEvent, Action actionToDoAfterSucceeded = null)
        {
            // The base sync handling runs first, then the result is mapped onto the display state.
            base.HandleSyncResults(syncEvent, actionToDoAfterSucceeded);
            HandleUploadResults(syncEvent);
        }

        public virtual void HandleUploadResults(SyncEvent syncEvent)
        {
            // Present-mode editors whose document has no valid Oid leave the display state
            // untouched.
            if (!LorvinoDescriptor.Oid.IsValid() && IsStartedInPresentMode)
            {
                return;
            }

            // Success shows the document unless closing; offline and a failed CreateAndPoll both
            // give TemplatesUnavailable; missing authentication shows the login error. Other
            // results, and failures of other actions, change nothing.
            switch (syncEvent.Result)
            {
                case SyncResult.Success:
                    ShowLorvinoWithLoadingIfNotInClosingState();
                    break;

                case SyncResult.SkippedBecauseOffline:
                    EditorDisplayState = EditorDisplayState.TemplatesUnavailable;
                    break;

                case SyncResult.NotAuthenticated:
                    EditorDisplayState = EditorDisplayState.UserNotLoggedInErrorShown;
                    break;

                case SyncResult.Failed:
                    if (syncEvent.Action == SyncAction.CreateAndPoll)
                    {
                        EditorDisplayState = EditorDisplayState.TemplatesUnavailable;
                    }

                    break;
            }
        }

        protected override void AfterLorvinoDescriptorChanged()
        {
            // The old descriptor's subscriptions go first, so only the current descriptor can
            // raise Title; the new one then raises Title once and again on each later title
            // change.
            DisposeDescriptorSubscriptions();

            if (LorvinoDescriptor != null)
            {
                NotifyOfPropertyChange(nameof(Title));

                IDisposable titleChangedDispoable = LorvinoDescriptor
                    .OnPropertyChanges(x => x.Title)
                    .Subscribe(_ => NotifyOfPropertyChange(nameof(Title)));
                descriptorSubscriptions.Add(titleChangedDispoable);
            }
        }

        public virtual void DisposeDescriptorSubscriptions()
        {
            // Clearing after DisposeAll means the next call does not dispose the same
            // subscriptions again.
            descriptorSubscriptions.DisposeAll();
            descriptorSubscriptions.Clear();
        }

        public override void Dispose()
        {
            // This runs before the base dispose.
            CleanupState();

            // Releases what this class owns, meaning descriptor subscriptions, both provider
            // menus, the constructor subscriptions and any Bluetooth session, leaving base.Dispose
            // last.
            DisposeDescriptorSubscriptions();
            openedPrezisMenu.Dispose();
            helpMenu.Dispose();
            subscriptions.DisposeAll();

            bluetoothSession?.Dispose();
            bluetoothSession = null;

            base.Dispose();
        }

        private void CleanupState()
        {
            // Reset after closing; an editor that never got a descriptor has nothing to reset.
            if (LorvinoDescriptor != null)
            {
                LorvinoDescriptor.LorvinoState.DeepLinkingParameters = null;
            }
        }

        public void Focus()
        {
            focusRequestSubject.OnNext(Unit.Default);
        }

        protected override void OnDeactivate(bool close)
        {
            // Only a real close runs the closing logic; a plain deactivation goes straight to the
            // base.
            if (close)
            {
                HandleEditorClosing();
            }

            base.OnDeactivate(close);
        }

        private void HandleEditorClosing()
        {
            // Closes the presenter view model first, then logs a close event chosen by whether the
            // onboarding provider marks the current descriptor as onboarding.
            PresenterViewModel?.TryClose();

            if (onboardingProvider.IsOnboardingLorvino(LorvinoDescriptor))
            {
                LogOnboardingLorvinoClosed();
            }
            else
            {
                LogLorvinoClosed();
            }
        }

        private void LogLorvinoClosed()
        {
            // Both close log entries use the Mouse trigger and differ only in object and feature
            // values.
            structuredLogging
                .CreateLogEntry(ActionLogFieldValues.Close, ObjectLogFieldValues.Editor, TriggerLogFieldValues.Mouse)
                .WithFeature(FeatureLogFieldValues.Normal)
                .WithLorvinoIds(LorvinoDescriptor)
                .Log();
        }

        private void LogOnboardingLorvinoClosed()
        {
            structuredLogging
                .CreateLogEntry(ActionLogFieldValues.Close, ObjectLogFieldValues.OnboardingEditor, TriggerLogFieldValues.Mouse)
                .WithFeature(FeatureLogFieldValues.Onboarding)
                .WithLorvinoIds(LorvinoDescriptor)
                .Log();
        }

        public bool ConnectToBluetooth(int stepIndex, int actionIndex)
        {
            // Any previous session is disposed and a new one opened for the signed-in user and the
            // document's Oid and online version. Returns false when the connector gives no
            // session; stepIndex and actionIndex are kept for the position sent once connected.
            bluetoothSession?.Dispose();
            bluetoothSession = bluetoothConnector.Connect(preferencesDataStorage.UserAccount.UserId, LorvinoDescriptor.Oid, LorvinoDescriptor.OnlineVersion);

            if (bluetoothSession == null)
            {
                return false;
            }

            // Incoming commands go to NavigationCommandRequested, minus the one last sent from
            // here and back-to-back repeats; a stream error is shown as an unknown clicker error.
            bluetoothSession.NavigationCommandRequested
                .Where(command => command != lastSentCommand)
                .DistinctUntilChanged()
                .Subscribe(
                    NavigationCommandRequested,
                    error => SetClickerConnectionError(MobileClickerError.UnknownError),
                    () => { });

            // DistinctUntilChanged comes before the filter, so a run of repeated Connecting values
            // reports Connecting once.
            bluetoothSession.StateChanged
                .DistinctUntilChanged()
                .Where(state => state == BluetoothSessionState.Connecting)
                .Subscribe(_ => SetClickerConnectionStatus(MobileClickerStatusMessage.Connecting));

            // BluetoothDisabled is shown as its own error, while NotSupported is shown as an
            // unknown error.
            bluetoothSession.StateChanged
                .TakeFirst(state => state == BluetoothSessionState.BluetoothDisabled)
                .Subscribe(_ => SetClickerConnectionError(MobileClickerError.BluetoothDisabled));

            bluetoothSession.StateChanged
                .TakeFirst(state => state == BluetoothSessionState.NotSupported)
                .Subscribe(_ => SetClickerConnectionError(MobileClickerError.UnknownError));

            // Disconnected is reported only after a Connected state has been seen; a Disconnected
            // before any connection is ignored.
            bluetoothSession.StateChanged
                .SkipWhile(state => state != BluetoothSessionState.Connected)
                .TakeFirst(state => state == BluetoothSessionState.Disconnected)
                .Subscribe(_ => SetClickerConnectionStatus(MobileClickerStatusMessage.Disconnected));

            // Each Connected state, after a one-second delay, reports the connection. It then
            // sends the position from stepIndex and actionIndex so the phone starts at the same
            // place. A session disconnected or replaced within that second reports nothing.
            var session = bluetoothSession;
            bluetoothSession.StateChanged
                .Where(state => state == BluetoothSessionState.Connected)
                .Delay(TimeSpan.FromSeconds(1), schedulerHelper.TimerScheduler)
                .Where(_ => bluetoothSession == session)
                .Subscribe(_ =>
                {
                    SetClickerConnectionStatus(MobileClickerStatusMessage.Connected);
                    Navigate(new GoToPathCommand(stepIndex, actionIndex));
                });
            return true;
        }

        public void NavigationCommandRequested(NavigationCommand command)
        {
            // Forwards a go-to-path command with both indexes cast to int, and a fly-to-overview
            // command as such; any other command type is ignored.
            if (command is GoToPathCommand)
            {
                var goToPathCommand = command as GoToPathCommand;
                OnNext(NativeToJsApi.GoToPath((int) goToPathCommand.StepIndex, (int) goToPathCommand.ActionIndex));
            }
            else if (command is FlyToOverviewCommand)
            {
                OnNext(NativeToJsApi.FlyToOverview());
            }
        }

        public void Disconnect()
        {
            // Reports Disconnected itself after dropping the session, whatever state that session
            // was in.
            bluetoothSession?.Dispose();
            bluetoothSession = null;
            SetClickerConnectionStatus(MobileClickerStatusMessage.Disconnected);
        }

        public void Navigate(NavigationCommand command)
        {
            // The command is recorded before sending so the incoming filter in ConnectToBluetooth
            // skips it; with no session it is recorded but not sent.
            lastSentCommand = command;
            bluetoothSession?.SendNavigationCommand(command);
        }

        private void SetClickerConnectionStatus(MobileClickerStatusMessage status)
        {
            // Both helpers send the same page update, this one carrying a status message and the
            // next one an error.
            OnNext(NativeToJsApi.MobileClickerConnectionStatusUpdate(new MobileClickerConnectionStatus(status)));
        }

        private void SetClickerConnectionError(MobileClickerError error)
        {
            OnNext(NativeToJsApi.MobileClickerConnectionStatusUpdate(new MobileClickerConnectionStatus(error)));
        }
    }
}
