/*
 * Backs the details view of one revocable link and carries out the actions offered on it: copying
 * the link, opening analytics, previewing, editing and revoking. Each public action first writes a
 * structured log entry through one of the private Log helpers at the end of the class, then calls
 * the clipboard, URI navigator, dialog displayer or link service. Revoking runs in a fixed order:
 * log a wait status, ask for confirmation, log the choice, call the service, then log and return
 * one outcome. The showInEditorWindow flag, fixed at construction, decides whether dialogs open
 * over the editor window for this descriptor or over the main window.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Core.Extensions;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using Lorvino.Pitch.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using Lorvino.Pitch.Models.Dialog;
using Lorvino.Pitch.Models.Enums;
using Lorvino.Pitch.Utils;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels;
using ActionLogFieldValues = JalleRio.Windows.Common.Logging.Models.LogFields.ActionLogFieldValues;
using ObjectLogFieldValues = JalleRio.Windows.Common.Logging.Models.LogFields.ObjectLogFieldValues;
using PitchRevocableLinkLogger = Lorvino.Pitch.Utils.PitchRevocableLinkLogExtensions;
using JalleRio.Windows.Core.Models.Platform;
using StatusLogFieldValues = JalleRio.Windows.Common.Logging.Models.LogFields.StatusLogFieldValues;
using TriggerLogFieldValues = JalleRio.Windows.Common.Logging.Models.LogFields.TriggerLogFieldValues;
using Lorvino.Pitch.Interfaces.ViewModels;
using System;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Common.Services.Interfaces.Pitch;

namespace Lorvino.Pitch.ViewModels
{
    public class PitchLinkDetailsViewModel : ViewModelBase, IPitchLinkDetailsViewModel, IDisposable
    {
        private readonly IClipboard clipboard;
        private readonly IUriNavigator uriNavigator;
        private readonly IStructuredLogging structuredLogging;
        private readonly I18n i18n;
        private readonly LorvinoDescriptor lorvinoDescriptor;
        private readonly PitchRevocableLink link;
        private readonly IPitchDialogDisplayer dialogDisplayer;
        private readonly IPitchLinkService linkService;

        /// <summary>
        /// Chooses the editor-window variants: the synchronous edit dialog and a confirmation
        /// parent built from the descriptor's Lid.
        /// </summary>
        private bool showInEditorWindow = false;

        public PitchLinkDetailsViewModel(
            IClipboard clipboard,
            IPitchDialogDisplayer dialogDisplayer,
            IPitchLinkService linkService,
            IUriNavigator uriNavigator,
            I18n i18n,
            IStructuredLogging structuredLogging,
            PitchRevocableLink link,
            LorvinoDescriptor lorvinoDescriptor,
            bool showInEditorWindow)
        {
            this.clipboard = clipboard;
            this.dialogDisplayer = dialogDisplayer;
            this.linkService = linkService;
            this.uriNavigator = uriNavigator;
            this.structuredLogging = structuredLogging;
            this.i18n = i18n;
            this.lorvinoDescriptor = lorvinoDescriptor;
            this.link = link;
            this.showInEditorWindow = showInEditorWindow;
        }

        public string Name => link.Name;

        /// <summary>
        /// The link is built only from LinkId, and CopyLink puts exactly this string on the
        /// clipboard.
        /// </summary>
        public string LinkText => $"https://presentations.example/view/{link.LinkId}/";

        public bool VisibleOnAnalytics => link.VisibleOnAnalytics;

        public DateTime GeneratedAtUtc => link.GeneratedAtUtc;

        public string LinkId => link.LinkId;

        public void CopyLink()
        {
            // The entry is logged before the clipboard is touched, so the click is recorded even
            // if SetText throws.
            LogCopyLinkClicked();
            clipboard.SetText(LinkText);
        }

        public void ViewAnalytics()
        {
            LogViewAnalytics();
            // Navigation needs only the link id, and the boolean from the Try call is not used.
            uriNavigator.TryNavigateToAnalyticsDetails(link.LinkId);
        }

        public void Preview()
        {
            LogPreview();
            uriNavigator.TryNavigateToLink(link.LinkId);
        }

        public async Task EditAsync()
        {
            LogEditClicked();
            // In editor mode the dialog result comes back synchronously, otherwise it is awaited;
            // either way only its UserAction is read.
            var dialogResult = showInEditorWindow ? dialogDisplayer.ShowLinkDetailsDialogInEditor(lorvinoDescriptor, link) : await dialogDisplayer.ShowLinkDetailsDialogAsync(lorvinoDescriptor, link);
            // Only a LinkUpdated result raises a change, and only for Name, so other bound
            // properties such as VisibleOnAnalytics are not re-announced here.
            if (dialogResult.UserAction == PitchLinkDetailsAction.LinkUpdated)
            {
                NotifyOfPropertyChange(() => Name);
            }
        }

        /// <summary>
        /// Every run logs Wait, then the confirmation, then exactly one of Success, Fail or Cancel,
        /// returning Finished, Failed or Cancelled to match. If the service throws, no outcome is
        /// logged.
        /// </summary>
        public async Task<RevokeStatus> RevokeAsync()
        {
            LogRevoke(link.LinkId, StatusLogFieldValues.Wait);
            var deleteLinkConfirmationResult = await ConfirmDeleteAsync();
            LogRevokeConfirmed(deleteLinkConfirmationResult, link.LinkId);

            if (deleteLinkConfirmationResult.IsDeleteConfirmed)
            {
                // Analytics data is dropped only when the user picked the delete-both button; the
                // default button keeps it.
                var success = await linkService.RevokeLinkAsync(link.LinkId, deleteLinkConfirmationResult.DisableAnalytics);
                if (success)
                {
                    LogRevoke(link.LinkId, StatusLogFieldValues.Success);
                    return RevokeStatus.Finished;
                }
                LogRevoke(link.LinkId, StatusLogFieldValues.Fail);
                return RevokeStatus.Failed;
            }
            LogRevoke(link.LinkId, StatusLogFieldValues.Cancel);
            return RevokeStatus.Cancelled;
        }

        /// <summary>
        /// Virtual so the confirmation step can be replaced, for example by a subclass that skips
        /// the dialog.
        /// </summary>
        public virtual async Task<PitchDeleteLinkConfirmationResult> ConfirmDeleteAsync()
        {
            var parentWindowId = showInEditorWindow ? WindowId.CreateLorvinoWindowId(lorvinoDescriptor.Lid) : WindowId.MainWindow;
            // The button is built on every call but is only added to the dialog when the link is
            // visible on analytics.
            var deleteBothButton = new MessageBoxButton(i18n.DeleteBothButtonText, false, false, false)
            {
                DockLeft = true,
                CustomAutomationId = "DeleteBothButton"
            };
            MessageBoxResult result;
            // Links visible on analytics get three choices: delete both (docked left), cancel, and
            // a default that deletes the link but keeps the data; other links get only cancel and
            // a default delete.
            if (VisibleOnAnalytics)
            {
                result = await dialogDisplayer.ShowMessageStripeAsync(i18n.ConfirmRevokeLinkWithAnalytics, i18n.DeleteLinkDialogTitle)
                    .WithParent(parentWindowId)
                    .WithImage(MessageBoxImage.BlackExplanationMark)
                    .WithButton(deleteBothButton)
                    .WithCancelButton(i18n)
                    .WithDefaultButton(i18n.DeleteLinkAndKeepDataButtonText);
            }
            else
            {
                result = await dialogDisplayer.ShowMessageStripeAsync(i18n.ConfirmRevokeLink, i18n.DeleteLinkDialogTitle)
                    .WithParent(parentWindowId)
                    .WithImage(MessageBoxImage.BlackExplanationMark)
                    .WithCancelButton(i18n)
                    .WithDefaultButton(i18n.DeleteLinkButtonText);
            }

            // Any choice other than cancel counts as confirmed. DisableAnalytics compares the
            // selected button's text with the delete-both text, so it is always false in the
            // non-analytics branch. For example, pressing the default "keep data" button gives
            // confirmed true and DisableAnalytics false.
            return new PitchDeleteLinkConfirmationResult
            {
                IsDeleteConfirmed = !result.IsCancelSelected,
                DisableAnalytics = result.SelectedButtonText == i18n.DeleteBothButtonText,
                IsDialogClosedUsingTheKeyboard = result.IsDialogClosedUsingTheKeyboard
            };
        }

        /// <summary>
        /// The injected i18n instance is disposed here, so the caller must not keep using it after
        /// this view model is disposed.
        /// </summary>
        public void Dispose()
        {
            i18n.Dispose();
        }

        private void LogCopyLinkClicked()
        {
            structuredLogging
                .CreateLinkLog(lorvinoDescriptor, ActionLogFieldValues.Copy, ObjectLogFieldValues.Link)
                .AddField("link_id", link.LinkId)
                .Log();
        }

        private void LogViewAnalytics()
        {
            structuredLogging
                .CreateLinkLog(lorvinoDescriptor, ActionLogFieldValues.ShowAnalytics, ObjectLogFieldValues.Link)
                .AddField("link_id", link.LinkId)
                .Log();
        }

        private void LogPreview()
        {
            structuredLogging
                .CreateLinkLog(lorvinoDescriptor, ActionLogFieldValues.Preview, ObjectLogFieldValues.Link)
                .AddField("link_id", link.LinkId)
                .Log();
        }

        /// <summary>
        /// Records the dialog outcome as yes/no fields for both the confirmation and the analytics
        /// reset.
        /// </summary>
        private void LogRevokeConfirmed(PitchDeleteLinkConfirmationResult result, string linkId)
        {
            structuredLogging
                .CreateLinkLog(lorvinoDescriptor, ActionLogFieldValues.Confirm, ObjectLogFieldValues.Revoke)
                .AddField("link_id", linkId)
                .AddField("confirm", result.IsDeleteConfirmed.ToYesOrNoLogFieldValues())
                .AddField("reset_analytics", result.DisableAnalytics.ToYesOrNoLogFieldValues())
                .Log();
        }

        /// <summary>
        /// All four revoke log calls share the Confirm action on the Link object, so only the
        /// status value tells them apart.
        /// </summary>
        private void LogRevoke(string linkId, StatusLogFieldValues status)
        {
            structuredLogging
                .CreateLinkLog(lorvinoDescriptor, ActionLogFieldValues.Confirm, ObjectLogFieldValues.Link)
                .AddField("link_id", linkId)
                .LogWithStatus(status);
        }

        private void LogEditClicked()
        {
            structuredLogging
                .CreateLinkLog(lorvinoDescriptor, ActionLogFieldValues.Edit, ObjectLogFieldValues.Link)
                .AddField("link_id", link.LinkId)
                .Log();
        }
    }
}
