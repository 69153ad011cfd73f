/*
 * Runs the template-sync dialog as a small state machine. Initialize enters NewTemplatesAvailable,
 * and DefaultAction starts a manual org-only template sync. The sync's progress stream, observed
 * on the UI scheduler, updates the counters and the progress bar. Completion moves the dialog to
 * Success, and an error moves it to SyncingTemplatesFailed. Every State assignment runs
 * UpdateProperties, which rewrites the title, texts, buttons and icon for that state. Cancel and
 * DefaultAction read State to decide whether to log, stop the running sync, or close with Done or
 * ReloadEditor. TemplateSyncSubscription bundles the sync subscription with its cancellation, so
 * one Dispose stops both.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Dialogs;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Models.Enums;
using Lorvino.Pitch.Models.TemplateUpdate;

namespace Lorvino.Pitch.ViewModels.Dialogs
{
    public class PitchTemplateDialogViewModel
        : DialogViewModelBase<PitchTemplateDialogResult, PitchTemplateDialogUserAction>, IPitchTemplateDialogViewModel
    {
        private readonly IPitchTemplateUpdater templateUpdater;
        private readonly IStructuredLogging structuredLogging;
        private readonly I18n i18n;
        private readonly ISchedulerHelper schedulerHelper;

        private LorvinoDescriptor lorvinoDescriptor;
        private PitchTemplateSyncDialogState state;

        private bool isProgressIndeterminate;
        private double progressValue;
        /// <summary>
        /// Both counters are shown only through ProgressDescription.
        /// </summary>
        private int numberOfTemplatesToSync;
        private int numberOfTemplatesAlreadySynced;

        public bool isProgressVisible;
        public bool isDescriptionVisible;
        private I18nString description;
        private bool isCancelButtonVisible;
        private I18nString cancelButtonText;
        private bool isDefaultButtonVisible;
        private I18nString defaultButtonText;
        private I18nString title;
        private bool isIconVisible;
        public string iconSource;

        public PitchTemplateDialogViewModel(ILocalizationManager localizationManager,
            IPitchTemplateUpdater templateUpdater,
            IStructuredLogging structuredLogging,
            I18n i18n,
            ISchedulerHelper schedulerHelper)
            : base(localizationManager)
        {
            this.templateUpdater = templateUpdater;
            this.structuredLogging = structuredLogging;
            this.i18n = i18n;
            this.schedulerHelper = schedulerHelper;
        }

        /// <summary>
        /// Set by StartManualTemplateSync, and set to null again by Cancel. Cancel disposes it
        /// without a null check in SyncingTemplates and SyncingTemplatesFailed, so those states are
        /// expected to be reached only through StartManualTemplateSync.
        /// </summary>
        public virtual IDisposable TemplateSyncSubscription { get; set; }

        /// <summary>
        /// Depends on Initialize having run first, since lorvinoDescriptor is null until then.
        /// </summary>
        public override WindowId ParentWindowId => WindowId.CreateLorvinoWindowId(lorvinoDescriptor.Lid);

        /// <summary>
        /// There is no equality check here, so every assignment notifies and reruns
        /// UpdateProperties, even for the same state.
        /// </summary>
        public virtual PitchTemplateSyncDialogState State
        {
            get { return state; }
            set
            {
                state = value;
                NotifyOfPropertyChange(() => State);

                UpdateProperties();
            }
        }

        public virtual bool IsProgressIndeterminate
        {
            get { return isProgressIndeterminate; }
            set
            {
                if (isProgressIndeterminate == value)
                {
                    return;
                }

                isProgressIndeterminate = value;
                NotifyOfPropertyChange(() => IsProgressIndeterminate);
            }
        }

        public virtual double ProgressValue
        {
            get { return progressValue; }
            set
            {
                if (progressValue == value)
                {
                    return;
                }

                progressValue = value;
                NotifyOfPropertyChange(() => ProgressValue);
            }
        }

        public bool IsProgressVisible
        {
            get { return isProgressVisible; }
            set
            {
                if (isProgressVisible == value)
                {
                    return;
                }

                isProgressVisible = value;
                NotifyOfPropertyChange(() => IsProgressVisible);
            }
        }

        public bool IsDescriptionVisible
        {
            get { return isDescriptionVisible; }
            set
            {
                if (isDescriptionVisible == value)
                {
                    return;
                }

                isDescriptionVisible = value;
                NotifyOfPropertyChange(() => IsDescriptionVisible);
            }
        }

        public I18nString Description
        {
            get { return description; }
            set
            {
                // I18nString is compared by reference, so a new instance with the same text still
                // raises a notification.
                if (ReferenceEquals(description, value))
                {
                    return;
                }

                description = value;
                NotifyOfPropertyChange(() => Description);
            }
        }

        public bool IsCancelButtonVisible
        {
            get { return isCancelButtonVisible; }
            set
            {
                if (isCancelButtonVisible == value)
                {
                    return;
                }

                isCancelButtonVisible = value;
                NotifyOfPropertyChange(() => IsCancelButtonVisible);
            }
        }

        public I18nString CancelButtonText
        {
            get { return cancelButtonText; }
            set
            {
                if (ReferenceEquals(cancelButtonText, value))
                {
                    return;
                }

                cancelButtonText = value;
                NotifyOfPropertyChange(() => CancelButtonText);
            }
        }

        public bool IsDefaultButtonVisible
        {
            get { return isDefaultButtonVisible; }
            set
            {
                if (isDefaultButtonVisible == value)
                {
                    return;
                }

                isDefaultButtonVisible = value;
                NotifyOfPropertyChange(() => IsDefaultButtonVisible);
            }
        }

        public I18nString DefaultButtonText
        {
            get { return defaultButtonText; }
            set
            {
                if (ReferenceEquals(defaultButtonText, value))
                {
                    return;
                }

                defaultButtonText = value;
                NotifyOfPropertyChange(() => DefaultButtonText);
            }
        }

        public I18nString Title
        {
            get { return title; }
            set
            {
                if (ReferenceEquals(title, value))
                {
                    return;
                }

                title = value;
                NotifyOfPropertyChange(() => Title);
            }
        }

        public bool IsIconVisible
        {
            get { return isIconVisible; }
            set
            {
                if (isIconVisible == value)
                {
                    return;
                }

                isIconVisible = value;
                NotifyOfPropertyChange(() => IsIconVisible);
            }
        }

        public string IconSource
        {
            get { return iconSource; }
            set
            {
                // Compares the strings by value, so assigning an equal path string does nothing.
                if (string.Equals(iconSource, value))
                {
                    return;
                }

                iconSource = value;
                NotifyOfPropertyChange(() => IconSource);
            }
        }

        public virtual int NumberOfTemplatesToSync
        {
            get { return numberOfTemplatesToSync; }
            set
            {
                if (numberOfTemplatesToSync == value)
                {
                    return;
                }

                numberOfTemplatesToSync = value;
                // Raises the change for ProgressDescription rather than for this property, because
                // the derived text is what the view shows.
                NotifyOfPropertyChange(() => ProgressDescription);
            }
        }

        public virtual int NumberOfTemplatesAlreadySynced
        {
            get { return numberOfTemplatesAlreadySynced; }
            set
            {
                if (numberOfTemplatesAlreadySynced == value)
                {
                    return;
                }

                numberOfTemplatesAlreadySynced = value;
                NotifyOfPropertyChange(() => ProgressDescription);
            }
        }

        /// <summary>
        /// Shows the template now being fetched as a 1-based index, capped at the total. With 2 of
        /// 5 synced it reads 3 of 5. With 5 of 5 it reads Min(6, 5) = 5, so 5 of 5. After the reset
        /// both counters are 0, so it reads Min(1, 0) = 0 of 0.
        /// </summary>
        public virtual I18nString ProgressDescription => i18n.TemplateDialogTemplatesOnProgressNumberOfTemplatesDownloaded(Math.Min(NumberOfTemplatesAlreadySynced + 1, NumberOfTemplatesToSync), NumberOfTemplatesToSync);

        /// <summary>
        /// Must run before the dialog is shown. Setting State here fills the first screen's texts
        /// through UpdateProperties.
        /// </summary>
        public void Initialize(LorvinoDescriptor lorvinoDescriptor)
        {
            this.lorvinoDescriptor = lorvinoDescriptor;
            State = PitchTemplateSyncDialogState.NewTemplatesAvailable;
        }

        public override PitchTemplateDialogResult CreateNewResult(PitchTemplateDialogUserAction userAction)
        {
            return new PitchTemplateDialogResult
            {
                Action = userAction
            };
        }

        /// <summary>
        /// Handles the cancel button or a close, according to the current state.
        /// </summary>
        public void Cancel()
        {
            switch (State)
            {
                case PitchTemplateSyncDialogState.NewTemplatesAvailable:
                    // Declining on the first screen logs a No from the popup and closes with Done
                    // without starting any sync.
                    structuredLogging.Log(ActionLogFieldValues.No, ObjectLogFieldValues.OrgTemplate, TriggerLogFieldValues.Popup);
                    DialogResult = PitchTemplateDialogUserAction.Done;
                    break;

                case PitchTemplateSyncDialogState.SyncingTemplatesFailed:
                case PitchTemplateSyncDialogState.SyncingTemplates:
                    structuredLogging.Log(ActionLogFieldValues.Cancel, ObjectLogFieldValues.OrgTemplate, TriggerLogFieldValues.None);
                    // Disposing cancels the token and then unsubscribes. Setting it to null stops
                    // Dispose from disposing it again.
                    TemplateSyncSubscription.Dispose();
                    TemplateSyncSubscription = null;

                    // Partial progress decides the result. After 2 of 5 templates are synced,
                    // cancelling returns ReloadEditor, and with 0 synced it returns Done. In
                    // SyncingTemplatesFailed the counters still hold the failed run's values,
                    // because UpdateProperties does not reset them for that state.
                    if (NumberOfTemplatesAlreadySynced > 0)
                    {
                        DialogResult = PitchTemplateDialogUserAction.ReloadEditor;
                    }
                    else
                    {
                        DialogResult = PitchTemplateDialogUserAction.Done;
                    }

                    break;

                // The cancel button is hidden in Success, but any Cancel call here still yields
                // ReloadEditor.
                case PitchTemplateSyncDialogState.Success:
                    DialogResult = PitchTemplateDialogUserAction.ReloadEditor;
                    break;
            }
        }

        /// <summary>
        /// SyncingTemplates has no case, so a call during a sync does nothing; the default button
        /// is hidden in that state.
        /// </summary>
        public void DefaultAction()
        {
            switch (State)
            {
                case PitchTemplateSyncDialogState.NewTemplatesAvailable:
                    structuredLogging.Log(ActionLogFieldValues.Yes, ObjectLogFieldValues.OrgTemplate, TriggerLogFieldValues.Popup);
                    StartManualTemplateSync();

                    break;
                // A retry starts a new sync without logging, unlike the first start.
                case PitchTemplateSyncDialogState.SyncingTemplatesFailed:
                    StartManualTemplateSync();
                    break;

                case PitchTemplateSyncDialogState.Success:
                    DialogResult = PitchTemplateDialogUserAction.ReloadEditor;
                    break;
            }
        }

        /// <summary>
        /// State is set first, so UpdateProperties resets the counters and switches the bar to
        /// indeterminate before any progress arrives.
        /// </summary>
        public virtual void StartManualTemplateSync()
        {
            State = PitchTemplateSyncDialogState.SyncingTemplates;
            CancellationTokenSource cancellationTokenSource = GetNewCancellationTokenSource();

            // Disposable.Create runs its action at most once. The stream's Finally and
            // TemplateSyncSubscription can both dispose it, and only the first call cancels and
            // disposes the token source.
            IDisposable cancellationDisposable = Disposable.Create(() =>
            {
                cancellationTokenSource.Cancel();
                cancellationTokenSource.Dispose();
            });

            var subscription = SubscribeToManualTemplateSync(cancellationTokenSource, cancellationDisposable);

            // Cancels the token before unsubscribing, so the running sync receives the
            // cancellation.
            TemplateSyncSubscription = Disposable.Create(() =>
            {
                cancellationDisposable.Dispose();
                subscription.Dispose();
            });
        }

        public virtual CancellationTokenSource GetNewCancellationTokenSource()
        {
            return new CancellationTokenSource();
        }

        public virtual IDisposable SubscribeToManualTemplateSync(CancellationTokenSource cancellationTokenSource, IDisposable cancellationDisposable)
        {
            // Finally runs when the stream completes, fails or is unsubscribed, and releases the
            // token source in each case. ObserveOn moves every callback onto the UI scheduler
            // because they set bound properties.
            return templateUpdater.StartManualOrgOnlyTemplateSync(cancellationTokenSource)
                    .Finally(cancellationDisposable.Dispose)
                    .ObserveOn(schedulerHelper.UIScheduler)
                    .Subscribe(progress =>
                     {
                         // The first progress report switches the bar from indeterminate to
                         // determinate.
                         IsProgressIndeterminate = false;
                         NumberOfTemplatesToSync = progress.NumberOfTemplatesToDownload;
                         NumberOfTemplatesAlreadySynced = progress.NumberOfAlreadyDownloadedTemplates;
                         ProgressValue = progress.DetailedProgress;
                     },
                    ex =>
                    {
                        // The exception is not inspected. Any error leads to the failed state,
                        // which offers a retry.
                        State = PitchTemplateSyncDialogState.SyncingTemplatesFailed;
                    },
                    () =>
                    {
                        // Normal completion shows Success, and both of its buttons then lead to
                        // ReloadEditor.
                        State = PitchTemplateSyncDialogState.Success;
                    });
        }

        /// <summary>
        /// Each state sets only the properties it uses, and the others keep their earlier values.
        /// For example, SyncingTemplates hides Description but does not clear it, and
        /// NewTemplatesAvailable relies on IsProgressVisible still being false.
        /// </summary>
        public virtual void UpdateProperties()
        {
            switch (State)
            {
                case PitchTemplateSyncDialogState.NewTemplatesAvailable:
                    Title = i18n.TemplateDialogTitleOnNewTemplatesAvailable;
                    Description = i18n.TemplateDialogDescriptionOnNewTemplatesAvailable;
                    IsDescriptionVisible = true;
                    DefaultButtonText = i18n.TemplateDialogTemplatesAvailableGetThemNow;
                    IsDefaultButtonVisible = true;
                    CancelButtonText = i18n.TemplateDialogTemplatesAvailableGetThemLater;
                    IsCancelButtonVisible = true;
                    IsIconVisible = true;
                    IconSource = "pack://application:,,,/Assets/Images/TemplateSync/newTemplatesAvailable.png";

                    break;

                case PitchTemplateSyncDialogState.SyncingTemplates:
                    Title = i18n.TemplateDialogTitleOnProgress;
                    IsDescriptionVisible = false;
                    IsDefaultButtonVisible = false;
                    IsIconVisible = false;
                    CancelButtonText = i18n.TemplateDialogTemplatesOnProgressIWillGetThemLater;
                    IsCancelButtonVisible = true;
                    IsProgressVisible = true;
                    IsProgressIndeterminate = true;
                    // Resetting the counters makes a retry start from 0 of 0 instead of showing
                    // the previous run's numbers.
                    NumberOfTemplatesAlreadySynced = 0;
                    NumberOfTemplatesToSync = 0;
                    ProgressValue = 0;
                    break;

                case PitchTemplateSyncDialogState.Success:
                    Title = i18n.TemplateDialogTitleOnSuccess;
                    Description = i18n.TemplateDialogDescriptionOnSuccess;
                    IsDescriptionVisible = true;
                    DefaultButtonText = i18n.OkButton;
                    IsDefaultButtonVisible = true;
                    IsCancelButtonVisible = false;
                    IsProgressVisible = false;
                    IsIconVisible = true;
                    IconSource = "pack://application:,,,/Assets/Images/TemplateSync/syncingTemplatesSuccessful.png";
                    break;

                case PitchTemplateSyncDialogState.SyncingTemplatesFailed:
                    Title = i18n.TemplateDialogTitleOnError;
                    Description = i18n.TemplateDialogDescriptionOnError;
                    IsDescriptionVisible = true;
                    DefaultButtonText = i18n.RetryButton;
                    IsDefaultButtonVisible = true;
                    CancelButtonText = i18n.CancelButton;
                    IsCancelButtonVisible = true;
                    // The counters are left as they were, and Cancel uses them to choose between
                    // Done and ReloadEditor.
                    IsProgressVisible = false;
                    IsIconVisible = true;
                    IconSource = "pack://application:,,,/Assets/Images/TemplateSync/syncingTemplatesFailed.png";
                    break;
            }
        }

        /// <summary>
        /// Also disposes the i18n instance passed in, and any sync still running.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            i18n.Dispose();
            TemplateSyncSubscription?.Dispose();
        }

        protected override void InitializeUI()
        {
        }
    }
}
