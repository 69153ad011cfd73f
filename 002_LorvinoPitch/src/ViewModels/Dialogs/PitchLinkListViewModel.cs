/*
 * Keeps the list of share links for one descriptor and handles creating and revoking links from a
 * dialog. InitializeAsync stores the descriptor and the editor-window flag. It then downloads the
 * links while waiting at least the scheduler's minimum loading time, and turns the result into a
 * newest-first bindable collection of detail view models. CreateAsync opens the link-details
 * dialog and puts a generated link at the top; RevokeAsync asks a link to revoke itself, then
 * removes it or raises the revoke error flag. The three enabled properties are all computed from
 * Initializing, IsRevoking and HasError, so each setter behind those inputs re-raises them, and
 * CreateAsync and RevokeAsync rely on InitializeAsync having set the descriptor and Links.
 */
using Caliburn.Micro;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.Models.Enums;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Services.Interfaces.Pitch;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services;
using Lorvino.Pitch.Utils;

namespace Lorvino.Pitch.ViewModels.Dialogs
{
    public class PitchLinkListViewModel : ViewModelBase, IPitchLinkListViewModel
    {
        bool initializing = false;
        /// <summary>
        /// Read directly by the three enabled properties; the IsRevoking setter is the only place
        /// that changes it and raises notifications.
        /// </summary>
        bool isRevoking = false;
        IObservableCollection<IPitchLinkDetailsViewModel> links;
        LorvinoDescriptor lorvinoDescriptor;

        readonly IPitchLinkService linkService;
        readonly IPitchViewModelFactory viewModelFactory;
        readonly ISchedulerHelper schedulerHelper;
        readonly ITranslationManager translationManager;
        readonly IPitchDialogDisplayer dialogDisplayer;
        /// <summary>
        /// Holds the connection-status subscription so Dispose can end it.
        /// </summary>
        readonly List<IDisposable> subscriptions;
        private readonly IStructuredLogging structuredLogging;
        private readonly IPitchLinkDetailsViewModelFactory pitchLinkDetailsFactory;
        /// <summary>
        /// Watches the current Links collection only; it is replaced each time Links is replaced.
        /// </summary>
        private IDisposable linksCollectionChangedSubscription;
        private bool failedToDownloadMessageVisible;
        private bool failedToRevokeMessageVisible;
        private bool offlineMessageVisible;
        /// <summary>
        /// Chooses which dialog call CreateAsync makes and is handed to every detail view model.
        /// </summary>
        private bool showInEditorWindow;

        public PitchLinkListViewModel(
            IPitchLinkService linkService,
            IPitchViewModelFactory viewModelFactory,
            ISchedulerHelper schedulerHelper,
            IConnectionHealthChecker connectionHealthChecker,
            ITranslationManager translationManager,
            IPitchLinkDetailsViewModelFactory pitchLinkDetailsFactory,
            IPitchDialogDisplayer dialogDisplayer,
            IStructuredLogging structuredLogging)
        {
            this.linkService = linkService;
            this.viewModelFactory = viewModelFactory;
            this.schedulerHelper = schedulerHelper;
            this.translationManager = translationManager;
            this.dialogDisplayer = dialogDisplayer;
            this.structuredLogging = structuredLogging;
            this.pitchLinkDetailsFactory = pitchLinkDetailsFactory;

            // StartWith pushes the current IsOnline value first, so the offline message is correct
            // at once instead of after the first status change; a false status sets
            // OfflineMessageVisible, which also raises HasError and disables all three actions.
            subscriptions = new List<IDisposable> {
                connectionHealthChecker.StatusChanged
                                       .StartWith(connectionHealthChecker.IsOnline)
                                       .Subscribe(status => OfflineMessageVisible = !status)
            };
        }

        #region Properties

        /// <summary>
        /// All three share one condition: for example, while a revoke runs or while offline,
        /// create, revoke and the list are all disabled together.
        /// </summary>
        public bool IsCreateEnabled => !Initializing && !isRevoking && !HasError;
        public bool IsRevokeEnabled => !Initializing && !isRevoking && !HasError;
        public bool IsListEnabled => !Initializing && !isRevoking && !HasError;

        public IObservableCollection<IPitchLinkDetailsViewModel> Links
        {
            get { return links; }
            private set
            {
                // Returning on the same instance avoids disposing and re-creating a subscription
                // to a collection that is already watched.
                if (links == value)
                {
                    return;
                }

                // Ending the old subscription stops a replaced collection from still raising
                // HasLinks on this view model.
                if (linksCollectionChangedSubscription != null)
                {
                    linksCollectionChangedSubscription?.Dispose();
                }

                links = value;

                if (links != null)
                {
                    // HasLinks is computed, so any add, remove or reset on the collection must
                    // re-raise it; the event is hooked by its name string.
                    linksCollectionChangedSubscription = Observable.FromEventPattern(links, "CollectionChanged")
                                                                   .Subscribe(_ => NotifyOfPropertyChange(nameof(HasLinks)));
                }

                NotifyOfPropertyChange(nameof(HasLinks));
                NotifyOfPropertyChange(nameof(Links));
            }
        }

        /// <summary>
        /// False both when Links is null and when it is empty.
        /// </summary>
        public bool HasLinks => Links?.Any() == true;

        public bool Initializing
        {
            get { return initializing; }
            private set
            {
                if (initializing == value)
                {
                    return;
                }

                initializing = value;
                NotifyOfPropertyChange(() => Initializing);
                NotifyEnabledProperiesChange();
            }
        }

        public bool IsRevoking
        {
            get { return isRevoking; }
            private set
            {
                if (isRevoking == value)
                {
                    return;
                }

                isRevoking = value;
                NotifyOfPropertyChange(() => IsRevoking);
                NotifyEnabledProperiesChange();
            }
        }

        /// <summary>
        /// Computed; only the three flag setters raise its change notification.
        /// </summary>
        public bool HasError => FailedToDownloadMessageVisible || FailedToRevokeMessageVisible || OfflineMessageVisible;

        public bool FailedToDownloadMessageVisible
        {
            get { return failedToDownloadMessageVisible; }
            set
            {
                if (failedToDownloadMessageVisible == value)
                {
                    return;
                }

                failedToDownloadMessageVisible = value;
                NotifyOfPropertyChange(() => FailedToDownloadMessageVisible);
                NotifyOfPropertyChange(nameof(HasError));
                NotifyEnabledProperiesChange();
            }
        }

        public bool FailedToRevokeMessageVisible
        {
            get { return failedToRevokeMessageVisible; }
            set
            {
                if (failedToRevokeMessageVisible == value)
                {
                    return;
                }

                failedToRevokeMessageVisible = value;
                NotifyOfPropertyChange(() => FailedToRevokeMessageVisible);
                NotifyOfPropertyChange(nameof(HasError));
                NotifyEnabledProperiesChange();
            }
        }

        public bool OfflineMessageVisible
        {
            get { return offlineMessageVisible; }
            set
            {
                if (offlineMessageVisible == value)
                {
                    return;
                }

                offlineMessageVisible = value;
                NotifyOfPropertyChange(() => OfflineMessageVisible);
                NotifyOfPropertyChange(nameof(HasError));
                NotifyEnabledProperiesChange();
            }
        }

        #endregion

        #region Initialize

        public async Task InitializeAsync(LorvinoDescriptor lorvinoDescriptor, bool showInEditorWindow)
        {
            Initializing = true;
            this.lorvinoDescriptor = lorvinoDescriptor;
            this.showInEditorWindow = showInEditorWindow;

            // The delay is started before the download so both run at once; Initializing stays
            // true for the longer of the two, e.g. a fast download still shows loading until the
            // minimum time ends.
            var minimumLoadingTimeTask = Task.Delay(schedulerHelper.MinimumLoadingTime);
            var downloadLinksTask = DownloadLinks();
            await Task.WhenAll(minimumLoadingTimeTask, downloadLinksTask);

            Initializing = false;
        }

        #endregion

        #region Create

        public async Task CreateAsync()
        {
            LogCreateClicked();

            // The editor path returns its result directly, while the other dialog is awaited.
            var result = showInEditorWindow
                       ? dialogDisplayer.ShowLinkDetailsDialogInEditor(lorvinoDescriptor, null)
                       : await dialogDisplayer.ShowLinkDetailsDialogAsync(lorvinoDescriptor, null);

            // Any other user action leaves the list unchanged.
            if (result.UserAction == PitchLinkDetailsAction.LinkGenerated)
            {
                var addedLink = pitchLinkDetailsFactory.GetLinkDetail(
                    lorvinoDescriptor,
                    result.Link.Name,
                    result.Link.VisibleOnAnalytics,
                    result.Link.ViewerIdentificationRequired,
                    result.Link.GeneratedAtUtc,
                    result.Link.LinkId,
                    showInEditorWindow);

                // Index 0 is where FillLinkList's descending sort puts the newest links; the
                // insert raises CollectionChanged, which updates HasLinks through the collection
                // subscription.
                Links.Insert(0, addedLink);
                NotifyOfPropertyChange(() => Links);
            }
        }

        #endregion

        /// <summary>
        /// Declared with new, so it hides the base Dispose: a call made through a ViewModelBase
        /// reference does not run this method. It also disposes every link view model in the list.
        /// </summary>
        public new void Dispose()
        {
            linksCollectionChangedSubscription?.Dispose();
            subscriptions.DisposeAll();
            links?.DisposeAll();
        }

        private void NotifyEnabledProperiesChange()
        {
            NotifyOfPropertyChange(nameof(IsListEnabled));
            NotifyOfPropertyChange(nameof(IsRevokeEnabled));
            NotifyOfPropertyChange(nameof(IsCreateEnabled));
        }

        private async Task DownloadLinks()
        {
            // A null result counts as a failed download; FillLinkList still runs, so Links becomes
            // an empty collection rather than staying null.
            var fetchedLinkInfos = await linkService.GetLinksAsync(lorvinoDescriptor.Oid);
            if (fetchedLinkInfos == null)
            {
                FailedToDownloadMessageVisible = true;
            }

            FillLinkList(fetchedLinkInfos);
        }

        private void FillLinkList(RevocableLinkInfo[] linksToLoad)
        {
            if (linksToLoad == null)
            {
                Links = new BindableCollection<IPitchLinkDetailsViewModel>();
                return;
            }

            // Sorted on the view models' GeneratedAtUtc, newest first: links generated at 09:00
            // and 11:00 appear as 11:00, then 09:00.
            var linkDetails = linksToLoad.Select(InitializeLinkDetails)
                                         .OrderByDescending(x => x.GeneratedAtUtc);

            Links = new BindableCollection<IPitchLinkDetailsViewModel>(linkDetails);
        }

        private IPitchLinkDetailsViewModel InitializeLinkDetails(RevocableLinkInfo linkInfo)
        {
            return pitchLinkDetailsFactory.GetLinkDetail(lorvinoDescriptor, linkInfo, showInEditorWindow);
        }

        public async Task RevokeAsync(IPitchLinkDetailsViewModel link)
        {
            // Disables create, revoke and the list during the revoke; the finally block re-enables
            // them even if the revoke throws.
            IsRevoking = true;
            try
            {
                var result = await link.RevokeAsync();
                // Statuses other than Finished and Failed change nothing.
                switch (result)
                {
                    case RevokeStatus.Finished:
                        RemoveSelectedLink(link);
                        break;
                    case RevokeStatus.Failed:
                        // Awaited, so IsRevoking stays true until this call's task completes.
                        await PropertyHelper.SetFlagTemporary(() => FailedToRevokeMessageVisible, schedulerHelper.TemporaryMessagesVisibleTime);
                        break;
                }
            }
            finally
            {
                IsRevoking = false;
            }
        }

        private void RemoveSelectedLink(IPitchLinkDetailsViewModel link)
        {
            // Remove raises CollectionChanged, which in turn re-raises HasLinks.
            Links.Remove(link);

            NotifyOfPropertyChange(() => Links);
        }

        #region Logging

        private void LogCreateClicked()
        {
            // Logged before the dialog opens, so the click is recorded even if the user then
            // cancels.
            structuredLogging.CreateLinkLog(lorvinoDescriptor, ActionLogFieldValues.Create, ObjectLogFieldValues.New, TriggerLogFieldValues.UserAction).Log();
        }

        #endregion
    }
}
