using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Models.Sync;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// One presentation's editing session in its own window. The JavaScript editor subscribes to
    /// this view model and runs each <see cref="JavascriptCall"/> passed to <see cref="OnNext"/>.
    /// Connection changes are told to the editor; closing waits for the editor's pending save.
    /// </summary>
    public abstract class EditorViewModel : ScreenBase, IEditorViewModel
    {
        private readonly ITranslationManager translationManager;
        private readonly IEditorClosingHandler editorClosingHandler;
        private readonly IThumbnailImageCache thumbnailImageCache;
        private readonly ISchedulerHelper schedulerHelper;
        private readonly Subject<JavascriptCall> javascriptCalls = new Subject<JavascriptCall>();
        private readonly List<IDisposable> subscriptions;
        private IDisposable syncEventSubscription;
        private LorvinoDescriptor lorvinoDescriptor;
        private LorvinoOpeningMode openingMode;
        private EditorDisplayState editorDisplayState;
        private string browserUrl;
        private string thumbnailPath;
        private bool isOnline;
        private bool isClosing;
        private bool isClosingAnyway;

        protected EditorViewModel(
            ITranslationManager translationManager,
            IEditorClosingHandler editorClosingHandler,
            IDialogDisplayer dialogDisplayer,
            IViewManager viewManager,
            IConnectionHealthChecker connectionHealthChecker,
            IThumbnailImageCache thumbnailImageCache,
            IDialogStackViewModel dialogStackViewModel,
            ISchedulerHelper schedulerHelper)
        {
            this.translationManager = translationManager;
            this.editorClosingHandler = editorClosingHandler;
            this.thumbnailImageCache = thumbnailImageCache;
            this.schedulerHelper = schedulerHelper;
            DialogStackViewModel = dialogStackViewModel;
            isOnline = connectionHealthChecker.IsOnline;
            editorClosingHandler.EditorViewModel = this;

            PropertyChangedEventHandler dialogsChanged = (sender, args) => NotifyOfPropertyChange(nameof(IsAnyDialogVisible));
            dialogStackViewModel.PropertyChanged += dialogsChanged;
            subscriptions = new List<IDisposable>
            {
                Disposable.Create(() => dialogStackViewModel.PropertyChanged -= dialogsChanged),
                connectionHealthChecker.StatusChanged
                    .DistinctUntilChanged()
                    .ObserveOn(schedulerHelper.UIScheduler)
                    .Subscribe(HandleConnectionStatusChanged)
            };
        }

        public LorvinoDescriptor LorvinoDescriptor
        {
            get => lorvinoDescriptor;
            set
            {
                if (ReferenceEquals(lorvinoDescriptor, value))
                {
                    return;
                }

                lorvinoDescriptor = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(WindowId));
                NotifyOfPropertyChange(nameof(LorvinoTitle));
                AfterLorvinoDescriptorChanged();
            }
        }

        public WindowId WindowId => WindowId.CreateLorvinoWindowId(LorvinoDescriptor?.Lid);

        public LorvinoOpeningMode OpeningMode
        {
            get => openingMode;
            set => Set(ref openingMode, value);
        }

        /// <summary>
        /// Showing the presentation loading (first open, or after a reload cleared the address)
        /// points the browser at the editor page.
        /// </summary>
        public virtual EditorDisplayState EditorDisplayState
        {
            get => editorDisplayState;
            set
            {
                Set(ref editorDisplayState, value);
                NotifyOfPropertyChange(nameof(DownloadText));
                if ((value == LorvinoLoadingDisplayState || value == EditorDisplayState.Loading)
                    && string.IsNullOrEmpty(BrowserUrl) && LorvinoDescriptor != null)
                {
                    BrowserUrl = GetEditorPageUrl(LorvinoDescriptor);
                }
            }
        }

        /// <summary>
        /// The editor page's address, answered locally by the program's resource handler; the id is
        /// the online one when there is one, else the local one.
        /// </summary>
        public static string GetEditorPageUrl(LorvinoDescriptor descriptor)
        {
            var id = descriptor.Oid.IsValid() ? descriptor.Oid.Value : descriptor.Lid.Value;
            return $"https://lorvino.com/p/{id}/edit/";
        }

        /// <summary>
        /// The display state this editor shows while a presentation loads.
        /// </summary>
        public abstract EditorDisplayState LorvinoLoadingDisplayState { get; }

        public abstract bool IsStartedInPresentMode { get; }

        /// <summary>
        /// The presentation's title, shown on the loading screen.
        /// </summary>
        public string LorvinoTitle => LorvinoDescriptor?.Title;

        /// <summary>
        /// Shown on the loading screen while the presentation is downloaded; empty otherwise.
        /// </summary>
        public string DownloadText => EditorDisplayState == EditorDisplayState.Download || EditorDisplayState == EditorDisplayState.DownloadFromPreview
            ? translationManager.GetTranslation("EditorDownloadingLorvinoText")
            : null;

        /// <summary>
        /// The editor page's address; the view's browser follows it.
        /// </summary>
        public string BrowserUrl
        {
            get => browserUrl;
            set => Set(ref browserUrl, value);
        }

        /// <summary>
        /// The presentation's thumbnail, shown while the editor loads.
        /// </summary>
        public string ThumbnailPath
        {
            get => thumbnailPath;
            private set => Set(ref thumbnailPath, value);
        }

        public bool IsOnline
        {
            get => isOnline;
            private set => Set(ref isOnline, value);
        }

        /// <summary>
        /// True once the editor has started to close.
        /// </summary>
        public bool IsClosing
        {
            get => isClosing;
            private set => Set(ref isClosing, value);
        }

        public IDialogStackViewModel DialogStackViewModel { get; }

        public bool IsAnyDialogVisible => DialogStackViewModel.IsAnyDialogVisible;

        public void OnNext(JavascriptCall javascriptCall)
        {
            javascriptCalls.OnNext(javascriptCall);
        }

        public IDisposable Subscribe(IObserver<JavascriptCall> observer)
        {
            return javascriptCalls.Subscribe(observer);
        }

        public void ShowLorvinoWithLoadingIfNotInClosingState()
        {
            if (!IsClosing)
            {
                EditorDisplayState = LorvinoLoadingDisplayState;
            }
        }

        public void ReloadEditor()
        {
            var url = BrowserUrl;
            BrowserUrl = string.Empty;
            BrowserUrl = url;
        }

        public void CloseAnyway()
        {
            isClosingAnyway = true;
            TryClose();
        }

        public void UseLatestThumbnail()
        {
            if (LorvinoDescriptor != null)
            {
                ThumbnailPath = thumbnailImageCache.GetPreviewThumbnailPath(LorvinoDescriptor.Lid);
            }
        }

        public void SubscribeToLorvinoDescriptorForUploadStatus()
        {
            syncEventSubscription?.Dispose();
            syncEventSubscription = LorvinoDescriptor.LorvinoState.SyncEvents
                .ObserveOn(schedulerHelper.UIScheduler)
                .Subscribe(syncEvent => HandleSyncResults(syncEvent));
        }

        /// <summary>
        /// Handles the outcome of a synchronisation of the presentation;
        /// <paramref name="actionToDoAfterSucceeded"/> runs when it succeeded.
        /// </summary>
        public virtual void HandleSyncResults(SyncEvent syncEvent, Action actionToDoAfterSucceeded = null)
        {
            if (syncEvent.Result == SyncResult.Success)
            {
                actionToDoAfterSucceeded?.Invoke();
            }
        }

        /// <summary>
        /// The connection came back: an editor that could not load offline loads again.
        /// </summary>
        public virtual void HandleConnectionRestored()
        {
            if (EditorDisplayState == EditorDisplayState.TemplatesUnavailable)
            {
                ShowLorvinoWithLoadingIfNotInClosingState();
            }
        }

        /// <summary>
        /// Tells the editor whether the application is online.
        /// </summary>
        public virtual void SignalConnectionStateChangesToEditor(bool state)
        {
            IsOnline = state;
        }

        /// <summary>
        /// Runs right before the editor closes.
        /// </summary>
        public virtual void PerformActionBeforeClose()
        {
            IsClosing = true;
        }

        /// <summary>
        /// With changes unsaved, the close is refused and handed to the closing handler, which
        /// saves them and then closes the window (or goes back to the editor).
        /// </summary>
        public override void CanClose(Action<bool> callback)
        {
            if (isClosingAnyway || IsClosing || LorvinoDescriptor == null || !editorClosingHandler.SaveNeeded)
            {
                PerformActionBeforeClose();
                callback(true);
                return;
            }

            // The window stays open while the closing handler saves; the handler closes it once
            // the save has finished.
            callback(false);
            editorClosingHandler.SaveBeforeClose();
        }

        public virtual void Dispose()
        {
            syncEventSubscription?.Dispose();
            subscriptions.DisposeAll();
            subscriptions.Clear();
            javascriptCalls.OnCompleted();
        }

        /// <summary>
        /// Runs after <see cref="LorvinoDescriptor"/> has been replaced.
        /// </summary>
        protected virtual void AfterLorvinoDescriptorChanged()
        {
        }

        private void HandleConnectionStatusChanged(bool online)
        {
            SignalConnectionStateChangesToEditor(online);
            if (online)
            {
                HandleConnectionRestored();
            }
        }
    }
}
