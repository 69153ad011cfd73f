/*
 * Drives the dialog for creating or editing a shareable link. Initialize picks the parent window
 * and, for an existing link, loads its fields. The bound Name and option properties feed
 * IsAcceptChangesButtonEnabled. AcceptChangesAsync either creates the link through
 * IPitchLinkService or saves changes to it, depending on whether linkId is set. A failed service
 * call keeps the dialog's state and passes CreateFailed or UpdateFailed to
 * PropertyHelper.SetFlagTemporary; a success sets DialogResult, from which CreateNewResult
 * packages the link for the caller. Each create or save writes one structured log for the click
 * and another for the outcome.
 */
using System;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Dialog;
using Lorvino.Pitch.Models.Enums;
using Lorvino.Pitch.Utils;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Services.Interfaces.Pitch;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Dialogs;

namespace Lorvino.Pitch.ViewModels.Dialogs
{
    public class PitchLinkDetailsDialogViewModel :
        DialogViewModelBase<PitchLinkDetailsDialogResult, PitchLinkDetailsAction>, IPitchLinkDetailsDialogViewModel
    {
        private readonly ITranslationManager translationManager;
        private readonly IPitchLinkService linkService;
        private readonly ISchedulerHelper schedulerHelper;
        private readonly IStructuredLogging structuredLogging;
        private readonly IPitchProductCapabilities pitchProductCapabilities;
        private readonly IPitchDialogDisplayer pitchDialogDisplayer;
        private readonly IUriNavigator uriNavigator;
        private const string EmailPattern = "^[\\w._-]+@[\\w_-]+\\.[\\w.]{2,}$";

        private string name;
        private bool viewerIdentificationRequired;
        private bool visibleOnAnalytics;

        /// <summary>
        /// A null value makes the next accept create a link; any other value makes it save. It is
        /// overwritten by CreateLinkAsync, so after a failed create it is null again and a retry
        /// creates once more.
        /// </summary>
        private string linkId;
        private WindowId parentWindowId;
        private LorvinoDescriptor descriptor;
        private bool isWorkInProgress;
        /// <summary>
        /// Taken from the loaded link, or set to DateTime.UtcNow right after CreateLinkAsync
        /// returns; only a LinkGenerated result uses it.
        /// </summary>
        private DateTime generatedAtUtc;
        /// <summary>
        /// The link passed to Initialize. UpdateModel writes saved values into it, and
        /// CreateNewResult returns it for LinkUpdated.
        /// </summary>
        private PitchRevocableLink model;
        /// <summary>
        /// These back CreateFailed and UpdateFailed; either one being true disables the accept
        /// button through HasError.
        /// </summary>
        private bool createFailed;
        private bool updateFailed;

        public PitchLinkDetailsDialogViewModel(ILocalizationManager localizationManager,
                                               ITranslationManager translationManager,
                                               IPitchLinkService linkService,
                                               ISchedulerHelper schedulerHelper,
                                               IStructuredLogging structuredLogging,
                                               IPitchProductCapabilities pitchProductCapabilities,
                                               IPitchDialogDisplayer pitchDialogDisplayer,
                                               IUriNavigator uriNavigator) :
            base(localizationManager)
        {
            this.linkService = linkService;
            this.schedulerHelper = schedulerHelper;
            this.structuredLogging = structuredLogging;
            this.pitchProductCapabilities = pitchProductCapabilities;
            this.pitchDialogDisplayer = pitchDialogDisplayer;
            this.uriNavigator = uriNavigator;

            this.translationManager = translationManager;
        }

        /// <summary>
        /// A true isParentEditor parents the dialog to the editor window for the descriptor's Lid,
        /// otherwise to the main window. The analytics option starts at the account capability and
        /// is replaced by the link's own setting when link is non-null.
        /// </summary>
        public void Initialize(bool isParentEditor, LorvinoDescriptor lorvinoDescriptor, PitchRevocableLink link)
        {
            parentWindowId = isParentEditor
                ? WindowId.CreateLorvinoWindowId(lorvinoDescriptor.Lid)
                : WindowId.MainWindow;

            descriptor = lorvinoDescriptor;
            Title = lorvinoDescriptor.Title;
            // This assigns the field, not the property, so no change notification is raised here;
            // LoadLinkData goes through the property.
            visibleOnAnalytics = pitchProductCapabilities.IsPitchAnalyticsAvailable;
            if (link != null)
            {
                LoadLinkData(link);
            }
        }

        public override WindowId ParentWindowId => parentWindowId;

        public string Title { get; private set; }

        public string Name
        {
            get { return name; }
            set
            {
                if (name == value)
                {
                    return;
                }

                name = value;
                // IsAcceptChangesButtonEnabled and IsNameFormatValid are computed from Name, so
                // the view is told to re-read them on every edit.
                NotifyOfPropertyChange("Name");
                NotifyOfPropertyChange("IsAcceptChangesButtonEnabled");
                NotifyOfPropertyChange("IsNameFormatValid");
            }
        }

        /// <summary>
        /// Unlike AcceptChangesAsync, this uses the whitespace check, so an empty or blank id also
        /// counts as new.
        /// </summary>
        public bool IsNewLink => string.IsNullOrWhiteSpace(linkId);

        /// <summary>
        /// This feeds IsAcceptChangesButtonEnabled, so the button reads as disabled while a create
        /// or save call is running.
        /// </summary>
        public bool IsWorkInProgress
        {
            get { return isWorkInProgress; }
            private set
            {
                if (isWorkInProgress == value)
                {
                    return;
                }

                isWorkInProgress = value;
                NotifyOfPropertyChange("IsWorkInProgress");
                NotifyOfPropertyChange("IsAcceptChangesButtonEnabled");
            }
        }

        public bool IsAcceptChangesButtonEnabled => !string.IsNullOrWhiteSpace(Name)
                                                    && !HasError && IsNameFormatValid
                                                    && !IsWorkInProgress;

        /// <summary>
        /// A link that already has analytics turned on reports analytics as available even when the
        /// account lacks the capability.
        /// </summary>
        public bool IsAnalyticsAvailable => pitchProductCapabilities.IsPitchAnalyticsAvailable || VisibleOnAnalytics;

        /// <summary>
        /// This depends only on the account capability and ignores the link's own setting.
        /// </summary>
        public bool IsUpgradeAvailable => !pitchProductCapabilities.IsPitchAnalyticsAvailable;

        public bool HasError => CreateFailed || UpdateFailed;

        /// <summary>
        /// A null or blank name counts as valid here; the empty case is rejected by
        /// IsAcceptChangesButtonEnabled instead.
        /// </summary>
        public bool IsNameFormatValid => !IsInEmailFormat(Name);

        /// <summary>
        /// Set only on TryCreateAsync's failure path. Each change also notifies HasError and the
        /// accept button, which both depend on it.
        /// </summary>
        public bool CreateFailed
        {
            get { return createFailed; }
            private set
            {
                if (createFailed == value)
                {
                    return;
                }

                createFailed = value;
                NotifyOfPropertyChange("CreateFailed");
                NotifyOfPropertyChange("HasError");
                NotifyOfPropertyChange("IsAcceptChangesButtonEnabled");
            }
        }

        public bool UpdateFailed
        {
            get { return updateFailed; }
            private set
            {
                if (updateFailed == value)
                {
                    return;
                }

                updateFailed = value;
                NotifyOfPropertyChange("UpdateFailed");
                NotifyOfPropertyChange("HasError");
                NotifyOfPropertyChange("IsAcceptChangesButtonEnabled");
            }
        }

        public bool ViewerIdentificationRequired
        {
            get { return viewerIdentificationRequired; }
            set
            {
                if (viewerIdentificationRequired == value)
                {
                    return;
                }

                viewerIdentificationRequired = value;
                NotifyOfPropertyChange("ViewerIdentificationRequired");
            }
        }

        public bool VisibleOnAnalytics
        {
            get { return visibleOnAnalytics; }
            set
            {
                if (visibleOnAnalytics == value)
                {
                    return;
                }

                visibleOnAnalytics = value;
                NotifyOfPropertyChange("VisibleOnAnalytics");
                NotifyOfPropertyChange("IsAnalyticsAvailable");
            }
        }

        protected override void InitializeUI()
        {
        }

        /// <summary>
        /// LinkGenerated builds a new PitchRevocableLink from the form values, linkId and
        /// generatedAtUtc. LinkUpdated returns model after UpdateModel has copied the saved values
        /// into it. Any other action, such as Cancel, gives a null Link.
        /// </summary>
        public override PitchLinkDetailsDialogResult CreateNewResult(PitchLinkDetailsAction userAction)
        {
            PitchRevocableLink link = null;
            switch (userAction)
            {
                case PitchLinkDetailsAction.LinkGenerated:
                    link = new PitchRevocableLink(Name, VisibleOnAnalytics,
                                                  viewerIdentificationRequired,
                                                  generatedAtUtc, linkId,
                                                  descriptor);
                    break;
                case PitchLinkDetailsAction.LinkUpdated:
                    link = model;
                    break;
            }

            return new PitchLinkDetailsDialogResult { UserAction = userAction, Link = link };
        }

        /// <summary>
        /// The upsell is shown in whichever window parents this dialog. The main-window path is
        /// awaited, while the editor path is a direct call that also takes the descriptor.
        /// TryNavigateToUpgradeToPremimum is called only if the user chooses upgrade.
        /// </summary>
        public async Task ShowUpsellDialogAsync()
        {
            PitchUpsellDialogResult dialogResult;
            if (ParentWindowId == WindowId.MainWindow)
            {
                dialogResult = await pitchDialogDisplayer.ShowUpsellDialogInMainWindowAsync(UpsellDialogType.Analytics, UpsellDialogSource.ShareViewLink);
            }
            else
            {
                dialogResult = pitchDialogDisplayer.ShowUpsellDialogInEditor(UpsellDialogType.Analytics, descriptor, UpsellDialogSource.ShareViewLink);
            }
            
            if (dialogResult.IsUpgradeChosen)
            {
                uriNavigator.TryNavigateToUpgradeToPremimum();
            }
        }

        /// <summary>
        /// IsWorkInProgress brackets the await, so the accept button reports disabled for the whole
        /// create or save call.
        /// </summary>
        public async Task AcceptChangesAsync()
        {
            IsWorkInProgress = true;
            if (linkId == null)
            {
                await CreateAsync();
            }
            else
            {
                await SaveChangesAsync();
            }
            IsWorkInProgress = false;
        }

        /// <summary>
        /// Dismissing the dialog records Cancel, for which CreateNewResult returns no link.
        /// </summary>
        public override void Close()
        {
            DialogResult = PitchLinkDetailsAction.Cancel;
        }

        /// <summary>
        /// DialogResult is set only on success. On failure it stays unset, and the form keeps its
        /// values for another try.
        /// </summary>
        private async Task CreateAsync()
        {
            LogCreateClicked();
            if (await TryCreateAsync())
            {
                DialogResult = PitchLinkDetailsAction.LinkGenerated;
            }
        }

        /// <summary>
        /// The model is updated only after the service confirms the save, so a failed save leaves
        /// it with the loaded values.
        /// </summary>
        private async Task SaveChangesAsync()
        {
            LogSaveChangesClicked();
            if (await TryUpdateAsync())
            {
                UpdateModel();
                DialogResult = PitchLinkDetailsAction.LinkUpdated;
            }
        }

        /// <summary>
        /// This goes through the public setters, so the view receives change notifications for the
        /// loaded values.
        /// </summary>
        private void LoadLinkData(PitchRevocableLink link)
        {
            model = link;
            linkId = link.LinkId;
            Name = link.Name;
            VisibleOnAnalytics = link.VisibleOnAnalytics;
            ViewerIdentificationRequired = link.ViewerIdentificationRequired;
            generatedAtUtc = link.GeneratedAtUtc;
        }

        /// <summary>
        /// A null id from CreateLinkAsync means failure. The timestamp is taken locally once the
        /// call returns, whether or not it succeeded. On failure, the awaited SetFlagTemporary call
        /// receives CreateFailed and the scheduler's temporary-message time.
        /// </summary>
        private async Task<bool> TryCreateAsync()
        {
            linkId = await linkService.CreateLinkAsync(descriptor.Oid, Name, VisibleOnAnalytics, ViewerIdentificationRequired);
            generatedAtUtc = DateTime.UtcNow;

            var createSucceded = linkId != null;
            LogLinkCreated(createSucceded);
            if (!createSucceded)
            {
                await PropertyHelper.SetFlagTemporary(() => CreateFailed, schedulerHelper.TemporaryMessagesVisibleTime);
            }

            return createSucceded;
        }

        /// <summary>
        /// The service's own success flag is the result. On failure, UpdateFailed goes through the
        /// same SetFlagTemporary call that a failed create uses.
        /// </summary>
        private async Task<bool> TryUpdateAsync()
        {
            var updateSucceded = await linkService.UpdateLinkAsync(linkId, Name, VisibleOnAnalytics, ViewerIdentificationRequired);
            LogLinkUpdated(updateSucceded);
            if (!updateSucceded)
            {
                await PropertyHelper.SetFlagTemporary(() => UpdateFailed, schedulerHelper.TemporaryMessagesVisibleTime);
            }

            return updateSucceded;
        }

        /// <summary>
        /// Only the three editable fields are copied; the id and generation time stay as loaded.
        /// </summary>
        private void UpdateModel()
        {
            model.Name = Name;
            model.VisibleOnAnalytics = VisibleOnAnalytics;
            model.ViewerIdentificationRequired = ViewerIdentificationRequired;
        }

        /// <summary>
        /// Null, empty and whitespace text is treated as not an email, so such names pass
        /// IsNameFormatValid.
        /// </summary>
        private static bool IsInEmailFormat(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            return Regex.IsMatch(text, EmailPattern);
        }

        #region STRUCTURED LOGGING

        /// <summary>
        /// Written before the service call, with the values about to be sent, as a Create action
        /// with the Parent trigger.
        /// </summary>
        private void LogCreateClicked()
        {
            structuredLogging.CreateLinkLog(descriptor, ActionLogFieldValues.Create,
                                            ObjectLogFieldValues.PitchLink, TriggerLogFieldValues.Parent)
                .AddField("link_name", Name)
                .AddField("analytics_enabled", VisibleOnAnalytics)
                .AddField("viewer_identification", ViewerIdentificationRequired)
                .Log();
        }

        /// <summary>
        /// Written after the call with the resulting link id, which is null on failure, and a
        /// Success or Failure status.
        /// </summary>
        private void LogLinkCreated(bool successful)
        {
            structuredLogging.CreateLinkLog(descriptor,
                                            ActionLogFieldValues.Create,
                                            ObjectLogFieldValues.PitchLink,
                                            TriggerLogFieldValues.Click)
                .AddField("link_id", linkId)
                .LogWithStatus(successful ? StatusLogFieldValues.Success : StatusLogFieldValues.Failure);
        }

        private void LogSaveChangesClicked()
        {
            structuredLogging.CreateLinkLog(descriptor, ActionLogFieldValues.Save,
                                            ObjectLogFieldValues.PitchLink,
                                            TriggerLogFieldValues.Parent)
                .AddField("link_name", Name)
                .AddField("analytics_enabled", VisibleOnAnalytics)
                .AddField("viewer_identification", ViewerIdentificationRequired)
                .Log();
        }

        private void LogLinkUpdated(bool successful)
        {
            structuredLogging.CreateLinkLog(descriptor, ActionLogFieldValues.Save,
                                            ObjectLogFieldValues.PitchLink,
                                            TriggerLogFieldValues.Click)
                .AddField("link_id", linkId)
                .LogWithStatus(successful ? StatusLogFieldValues.Success : StatusLogFieldValues.Failure);
        }

        #endregion
    }
}
