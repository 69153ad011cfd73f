/*
 * Builds and maintains the collaborator list of a share dialog for one document, identified by
 * LorvinoDescriptor.Oid. Loading fetches collaborators from IPitchShareService and orders them as
 * current user, then owner, then everyone else, while setting the invite and remove permissions
 * from the current user's rights. Invites and role changes both go through AddUserToLorvino, which
 * picks the share service call for the requested ContributionType. Each result updates the shared
 * CollaboratorItems collection, sets item or dialog error messages, may remove the item after a
 * delay, and writes a structured share log entry. Removal defers to the base class and adds
 * attempt and outcome logging around it.
 */
using Caliburn.Micro;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models.Share;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Desktop.ViewModels;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Lorvino.Pitch.ViewModels.Dialogs
{
	/// <summary>
	/// Pitch-specific collaborator list offering editor, commenter and viewer roles, with editor as
	/// the default role for new invites.
	/// </summary>
	public class PitchCollaboratorListViewModel : CollaboratorListViewModel, IPitchCollaboratorListViewModel
	{
		private readonly IPitchShareService shareService;
		private readonly I18n i18n;
		private readonly IStructuredLogging structuredLogging;
		private readonly IPitchProductCapabilities productCapabilities;

		/// <summary>
		/// i18n is passed to the base class and also kept here for the role labels and error texts.
		/// </summary>
		public PitchCollaboratorListViewModel(
			IPitchShareService shareService,
			IConnectionHealthChecker connectionHealthChecker,
			IChildWindowStatusMonitor childWindowStatusMonitor,
			I18n i18n,
			ILorvinoContactListStore lorvinoContactListStore,
			IDialogDisplayer dialogDisplayer,
			IStructuredLogging structuredLogging,
			IPitchProductCapabilities productCapabilities) : base(connectionHealthChecker, childWindowStatusMonitor, lorvinoContactListStore, dialogDisplayer, i18n)
		{
			this.shareService = shareService;
			this.i18n = i18n;
			this.structuredLogging = structuredLogging;
			this.productCapabilities = productCapabilities;
		}

		public I18nString EditorRoleText { get { return i18n.PitchEditor; } }
		public I18nString CommenterRoleText { get { return i18n.PitchCommenter; } }
		public I18nString ViewerRoleText { get { return i18n.PitchViewer; } }
		public I18nString RemoveUserText { get { return i18n.ShareDialogRemoveFromLorvino; } }
		public override ContributionType[] AllowedContributorTypes => new[] { ContributionType.Editor, ContributionType.Commenter, ContributionType.Viewer };
		public override ContributionType DefaultContributorType => ContributionType.Editor;


		/// <summary>
		/// The current user may remove themselves, even while the editor is open, but may not
		/// change their own role.
		/// </summary>
		public override bool CanRemoveOwnUser => true;
		public override bool CanModifyOwnUser => false;
		public override bool CanRemoveOwnUserWhileEditorIsOpen => true;

		/// <summary>
		/// Returns false and stops if the service returns null, which shows the initialization
		/// error, or if the current user is not in the list. Otherwise items are appended in a
		/// fixed order. For example, [A owner, B current, C] becomes B, A, C, and
		/// NumberOfCollaborators is then set to 3.
		/// </summary>
		public override async Task<bool> InitializeCollaboratorListFromServerAsync()
		{
			var collaborators = await shareService.GetCollaboratorsAsync(LorvinoDescriptor.Oid);
			if (collaborators == null)
			{
				InitializingShareDialogFailedErrorMessageVisible = true;
				return false;
			}

			if (!AddCurrentUserAsCollaborator(collaborators))
			{
				return false;
			}
			AddOwnerAsCollaboratorIfNotCurrentUser(collaborators);
			AddOtherUsersAsCollaborator(collaborators);

			NumberOfCollaborators = CollaboratorItems.Count;
			IsCollaboratorListDownloaded = true;

			return true;
		}


		/// <summary>
		/// A fixed name is passed into the license-required text; it does not depend on the
		/// collaborator.
		/// </summary>
		public override I18nString CollaboratorHasNoPermissionMessage { get { return i18n.BusinessLicenseRequired("Lorvino Next"); } }
		/// <summary>
		/// Role changes also use this method, so changing a role re-sends the add call for the new
		/// role. An unrecognised role never calls the service and returns an already completed
		/// UnknownError result.
		/// </summary>
		public virtual Task<AddPitchLorvinoCollaboratorResult> AddUserToLorvino(
			Oid oid,
			string email,
			ContributionType contributionType)
		{
			switch (contributionType)
			{
				case ContributionType.Editor:
					return shareService.AddCollaboratorAsync(oid, email);
				case ContributionType.Commenter:
					return shareService.AddCommenterAsync(oid, email);
				case ContributionType.Viewer:
					return shareService.AddViewerAsync(oid, email);

				default:
					return Task.FromResult(new AddPitchLorvinoCollaboratorResult { Result = AddPitchLorvinoCollaboratorResultType.UnknownError });
			}
		}

		/// <summary>
		/// Uses the role selected in the dialog at the moment of the call.
		/// </summary>
		public virtual Task<AddPitchLorvinoCollaboratorResult> AddUserToLorvinoFromInvitation(Oid oid, string email)
		{
			return AddUserToLorvino(oid, email, SelectedContributorType);
		}

		/// <summary>
		/// Pushing addContributorStream first dismisses any message shown earlier that waits for
		/// user input on this stream. The input box is cleared before the await so it is empty at
		/// once.
		/// </summary>
		public override async Task InviteCollaborator()
		{
			addContributorStream.OnNext(Unit.Default);

			var email = UserToAdd;
			UserToAdd = string.Empty;

			var collaboratorItem = new LorvinoCollaboratorItem(this, email, SelectedContributorType);

			// Computed before the server call so the log records contact status as it was at
			// invite time.
			var isContact = GetLorvinoContact(collaboratorItem.Email) != null;

			// The item is shown at the top, still in progress, before the server answers. Every
			// branch below either updates it or removes it.
			CollaboratorItems.Insert(0, collaboratorItem);

			var result = await AddUserToLorvinoFromInvitation(LorvinoDescriptor.Oid, collaboratorItem.Email);

			switch (result.Result)
			{
				case AddPitchLorvinoCollaboratorResultType.Success:
					collaboratorItem.UpdateBy(result.AddedCollaborator);
					NumberOfCollaborators++;
					LogInviteCollaborator(StatusLogFieldValues.Success, collaboratorItem, isContact, SelectedContributorType);
					break;
				case AddPitchLorvinoCollaboratorResultType.UserNotLorvinoUser:
					var notLorvinoUserMessage = i18n.ShareInvitedUserIsNotLorvinoUserError(collaboratorItem.Email);
					// IsLorvinoUser is set before logging because CreateShareLogEntry reads it for
					// the is_lorvino_user field.
					collaboratorItem.IsLorvinoUser = false;
					collaboratorItem.ErrorMessage = notLorvinoUserMessage;
					collaboratorItem.IsInProgress = false;
					RemoveCollaboratorWithDelay(collaboratorItem);
					LogInviteCollaborator(StatusLogFieldValues.Failed, collaboratorItem, isContact, SelectedContributorType);
					break;
				case AddPitchLorvinoCollaboratorResultType.NoProPermission:
					var noPermissionMessage = i18n.ShareInvitedUserDoesntHaveLicenseForRole;
					collaboratorItem.IsLorvinoUser = true;
					collaboratorItem.ErrorMessage = noPermissionMessage;
					collaboratorItem.IsInProgress = false;
					RemoveCollaboratorWithDelay(collaboratorItem);
					LogInviteCollaborator(StatusLogFieldValues.Failed, collaboratorItem, isContact, SelectedContributorType);
					break;
				case AddPitchLorvinoCollaboratorResultType.UnknownError:
					// Unlike the per-item errors above, this removes the item at once and shows a
					// dialog-level message instead. The message stays until the next invite pushes
					// addContributorStream or the timeout of 20 expires.
					CollaboratorItems.Remove(collaboratorItem);
					InvitationFailedErrorMessage =
						i18n.FailedToAddCollaborator(email.Truncate(35, true));
					ShowMessageUntilUserInputOrTimeSpan(addContributorStream, () => InviteCollaboratorFailedMessageVisible, 20);

					LogInviteCollaborator(StatusLogFieldValues.Failed, collaboratorItem, isContact, SelectedContributorType);
					break;

				default:
					LogInviteCollaborator(StatusLogFieldValues.Failed, collaboratorItem, isContact, SelectedContributorType);
					break;
			}
		}

		/// <summary>
		/// The removal runs on the calling thread's dispatcher after MessageVisibileTimeSpan, so
		/// the item's error message stays visible until then and the collection is changed on that
		/// dispatcher. The timer fires once.
		/// </summary>
		public virtual void RemoveCollaboratorWithDelay(LorvinoCollaboratorItem collaboratorItem)
		{
			Observable
				.Timer(MessageVisibileTimeSpan, DispatcherScheduler.Current)
				.Subscribe(_ => CollaboratorItems.Remove(collaboratorItem));
		}

		/// <summary>
		/// Logs an Attempt with the original role and marks the item busy during the call. The
		/// item's role changes only on Success. The closing log maps the result type to a status,
		/// so the original role and the requested role are both recorded.
		/// </summary>
		public override async Task ChangeCollaboratorPermissions(LorvinoCollaboratorItem collaborator, ContributionType contributionType)
		{
			var isContact = GetLorvinoContact(collaborator.Email) != null;
			var originalRole = collaborator.ContributionType;
			LogChangeCollaborator(StatusLogFieldValues.Attempt, collaborator, isContact, originalRole, contributionType);

			collaborator.IsInProgress = true;
			var response = await AddUserToLorvino(LorvinoDescriptor.Oid, collaborator.Email, contributionType);
			collaborator.IsInProgress = false;

			switch (response.Result)
			{
				case AddPitchLorvinoCollaboratorResultType.Success:
					collaborator.ContributionType = contributionType;
					break;

				case AddPitchLorvinoCollaboratorResultType.UnknownError:
					// Observable.Never supplies no user-input signal, so only the timeout of 5
					// hides this message.
					this.ShowMessageUntilUserInputOrTimeSpan(Observable.Never<Unit>(), () => ChangeCollaboratorPermissionsFailedErrorMessageVisible, 5);
					break;

				case AddPitchLorvinoCollaboratorResultType.NoProPermission:
					var noPermissionMessage = i18n.ShareInvitedUserDoesntHaveLicenseForRole;
					ShowCollaboratorRelatedMessageWithTimeout(collaborator, noPermissionMessage);
					break;

				case AddPitchLorvinoCollaboratorResultType.UserNotLorvinoUser:
					var notLorvinoUserMessage = i18n.ShareInvitedUserIsNotLorvinoUserError(collaborator.Email);
					ShowCollaboratorRelatedMessageWithTimeout(collaborator, notLorvinoUserMessage);
					// A collaborator who turns out not to be a user shows the error and is then
					// dropped from the list after the delay.
					RemoveCollaboratorWithDelay(collaborator);
					break;
			}

			LogChangeCollaborator(response.Result, collaborator, isContact, originalRole, contributionType);
		}

		/// <summary>
		/// Passes the document Oid and the collaborator's email to the share service and returns
		/// its boolean unchanged.
		/// </summary>
		public override async Task<bool> RemoveCollaboratorServiceCallAsync(LorvinoCollaboratorItem collaborator)
		{
			return await shareService.RemoveCollaboratorAsync(LorvinoDescriptor.Oid, collaborator.Email);
		}

		/// <summary>
		/// Both log entries read the role from the item, so they record the role the item holds at
		/// each point.
		/// </summary>
		public override async Task<RemoveCollaboratorResult> RemoveCollaboratorFromLorvino(LorvinoCollaboratorItem collaborator)
		{
			var isContact = GetLorvinoContact(collaborator.Email) != null;

			LogRemoveCollaborator(StatusLogFieldValues.Attempt, collaborator, isContact, collaborator.ContributionType);

			var status = await base.RemoveCollaboratorFromLorvino(collaborator);

			LogRemoveCollaborator(status, collaborator, isContact, collaborator.ContributionType);

			return status;
		}

		/// <summary>
		/// The comment invite needs both the product capability and the user's own right. Removing
		/// others is allowed for the owner or for anyone who can edit. SelectedContributorType is
		/// set from the edit and comment flags by ContributionTypeHelper.
		/// </summary>
		public virtual bool AddCurrentUserAsCollaborator(IEnumerable<PitchLorvinoCollaborator> collaborators)
		{
			var currentUser = collaborators.FirstOrDefault(p => p.IsCurrentUser);

			if (currentUser == null)
			{
				CurrentUserHasBeenRemovedFromTheLorvinoErrorMessageVisible = true;
				return false;
			}

			CollaboratorItems.Add(currentUser.ToLorvinoCollaboratorItem(this));

			CanInviteForView = currentUser.CanView;
			CanInviteForEdit = currentUser.CanEdit;
			CanInviteForComment = productCapabilities.CanInviteForComment && currentUser.CanComment;
			CanRemoveCollaborators = currentUser.IsOwner || CanInviteForEdit;
			SelectedContributorType = ContributionTypeHelper.GetContributionType(CanInviteForEdit, CanInviteForComment);

			return true;
		}

		/// <summary>
		/// Only the first owner who is not the current user is added. When the current user is the
		/// owner, nothing is added here because they were already added first.
		/// </summary>
		public virtual void AddOwnerAsCollaboratorIfNotCurrentUser(IEnumerable<PitchLorvinoCollaborator> collaborators)
		{
			var owner = collaborators.FirstOrDefault(p => p.IsOwner && !p.IsCurrentUser);
			if (owner != null)
			{
				CollaboratorItems.Add(owner.ToLorvinoCollaboratorItem(this));
			}
		}

		/// <summary>
		/// Excludes owners and the current user, since the two methods above already handle them.
		/// </summary>
		public virtual void AddOtherUsersAsCollaborator(IEnumerable<PitchLorvinoCollaborator> collaborators)
		{
			var collaboratorsWithoutOwnerAndCurrentUser = collaborators.Where(x => !x.IsOwner && !x.IsCurrentUser);
			foreach (var otherUser in collaboratorsWithoutOwnerAndCurrentUser)
			{
				CollaboratorItems.Add(otherUser.ToLorvinoCollaboratorItem(this));
			}
		}

		/// <summary>
		/// The OnNext handler does nothing. ErrorMessage is cleared when the timer completes after
		/// visibleSeconds (5 by default) or if it errors.
		/// </summary>
		private void ShowCollaboratorRelatedMessageWithTimeout(LorvinoCollaboratorItem collaborator, I18nString errorMessage, int visibleSeconds = 5)
		{
			collaborator.ErrorMessage = errorMessage;
			Observable.Timer(TimeSpan.FromSeconds(visibleSeconds)).Subscribe(_ => { }, _ => { collaborator.ErrorMessage = null; }, () => { collaborator.ErrorMessage = null; });
		}

		/// <summary>
		/// The user id field is added only when Id exists and IsValid. It is written as a double.
		/// The email, is_contact and is_lorvino_user fields are added in every case.
		/// </summary>
		private IStructuredLogEntry CreateShareLogEntry(
			ActionLogFieldValues action,
			ObjectLogFieldValues @object,
			TriggerLogFieldValues trigger,
			LorvinoCollaboratorItem collaborator,
			bool isContact)
		{
			long collaboratorId = -1;
			var logEntry = structuredLogging.CreateShareLog(LorvinoDescriptor, action, @object, trigger);
			if (collaborator.Id?.IsValid ?? false)
			{
				collaboratorId = collaborator.Id.Value;
				logEntry = logEntry.AddField("collaborator_user_id", (double)collaboratorId);
			}
			logEntry = logEntry
				.AddField("email", collaborator.Email)
				.AddField("is_contact", isContact)
				.AddField("is_lorvino_user", collaborator.IsLorvinoUser);
			return logEntry;
		}

		/// <summary>
		/// Logs the invited role in its JSON form on top of the common share fields.
		/// </summary>
		private void LogInviteCollaborator(
			StatusLogFieldValues status,
			LorvinoCollaboratorItem collaborator,
			bool isContact,
			ContributionType new_collaborator_role)
		{
			CreateShareLogEntry(ActionLogFieldValues.CollaboratorInvite, ObjectLogFieldValues.DesktopApp, TriggerLogFieldValues.KeyboardApp, collaborator, isContact)
				.AddField("new_collaborator_role", new_collaborator_role.JsonValue()).LogWithStatus(status);
		}

		private void LogRemoveCollaborator(
			StatusLogFieldValues status,
			LorvinoCollaboratorItem collaborator,
			bool isContact,
			ContributionType old_collaborator_role)
		{
			CreateShareLogEntry(ActionLogFieldValues.CollaboratorRemove, ObjectLogFieldValues.DesktopApp, TriggerLogFieldValues.KeyboardApp, collaborator, isContact)
				.AddField("old_collaborator_role", old_collaborator_role.JsonValue()).LogWithStatus(status);
		}

		/// <summary>
		/// Turns a RemoveCollaboratorResult into a log status using its
		/// LogStatusInformationWithErrorCodeAttribute. Every result value that reaches here needs
		/// that attribute.
		/// </summary>
		private void LogRemoveCollaborator(
			RemoveCollaboratorResult status,
			LorvinoCollaboratorItem collaborator,
			bool isContact,
			ContributionType old_collaborator_role)
		{
			var attribute = status.GetAttribute<LogStatusInformationWithErrorCodeAttribute>();
			LogRemoveCollaborator(attribute.Status, collaborator, isContact, old_collaborator_role);
		}

		private void LogChangeCollaborator(
			StatusLogFieldValues status,
			LorvinoCollaboratorItem collaborator,
			bool isContact,
			ContributionType old_collaborator_role,
			ContributionType new_collaborator_role)
		{
			// Records both roles in JSON form, so the attempt and outcome entries of one change
			// carry the same pair.
			CreateShareLogEntry(ActionLogFieldValues.CollaboratorLevelChange, ObjectLogFieldValues.DesktopApp, TriggerLogFieldValues.KeyboardApp, collaborator, isContact)
				.AddField("old_collaborator_role", old_collaborator_role.JsonValue()).AddField("new_collaborator_role", new_collaborator_role.JsonValue())
				.LogWithStatus(status);
		}

		private void LogChangeCollaborator(
			AddPitchLorvinoCollaboratorResultType status,
			LorvinoCollaboratorItem collaborator,
			bool isContact,
			ContributionType old_collaborator_role,
			ContributionType new_collaborator_role)
		{
			// Every AddPitchLorvinoCollaboratorResultType member that can reach here needs a
			// LogStatusInformationWithErrorCodeAttribute.
			var attribute = status.GetAttribute<LogStatusInformationWithErrorCodeAttribute>();
			LogChangeCollaborator(attribute.Status, collaborator, isContact, old_collaborator_role, new_collaborator_role);
		}
	}
}
