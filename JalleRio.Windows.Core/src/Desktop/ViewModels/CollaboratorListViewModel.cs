/*
 * Backs a share dialog's collaborator list for one presentation at a time.
 * InitializeCollaboratorList resets the visible state; then, if online, it loads the contact list
 * and hands over to the derived class to fill CollaboratorItems from the server. A subscription to
 * child-window events tracks whether this presentation's editor is open, which removing the
 * signed-in user depends on. The three invite-right flags and the typed email feed CanInvite,
 * which is re-announced whenever any of them changes. Dispose stops the window tracking and
 * completes both streams.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models.Share;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Desktop.ViewModels
{
    /// <summary>
    /// The collaborators of one presentation in the share dialog: the list loaded from the server
    /// (by the derived class), inviting by email with a role, changing roles and removing.
    /// Removing the signed-in user asks first and is reported by
    /// <see cref="CurrentUserRemovedFromLorvino"/>.
    /// </summary>
    public abstract class CollaboratorListViewModel : ViewModelBase, ICollaboratorListViewModel
    {
        /// <summary>
        /// Completed in Dispose; nothing in this class emits on it.
        /// </summary>
        protected readonly Subject<Unit> addContributorStream = new Subject<Unit>();

        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly ILorvinoContactListStore lorvinoContactListStore;
        private readonly IDialogDisplayer dialogDisplayer;
        private readonly I18n i18n;
        /// <summary>
        /// Emits once per successful removal of the signed-in user; completed in Dispose.
        /// </summary>
        private readonly Subject<Unit> currentUserRemovedFromLorvino = new Subject<Unit>();
        private readonly IDisposable editorWindowSubscription;
        /// <summary>
        /// Stays null until an online initialization loads it; GetLorvinoContact finds nothing
        /// until then.
        /// </summary>
        private LorvinoUserContactList contactList;
        private LorvinoDescriptor lorvinoDescriptor;
        /// <summary>
        /// Set by InitializeCollaboratorList and then by window events; whichever came last is
        /// used.
        /// </summary>
        private bool isEditorOpen;
        private ContributionType selectedContributorType;
        private string userToAdd;
        private int numberOfCollaborators;
        private bool canInviteForEdit;
        private bool canInviteForComment;
        private bool canInviteForView;
        private bool canRemoveCollaborators;
        private bool isCollaboratorListDownloaded;
        private bool initializingShareDialogFailedErrorMessageVisible;
        private bool currentUserHasBeenRemovedFromTheLorvinoErrorMessageVisible;
        private bool inviteCollaboratorFailedMessageVisible;
        private bool changeCollaboratorPermissionsFailedErrorMessageVisible;
        private I18nString invitationFailedErrorMessage;

        protected CollaboratorListViewModel(
            IConnectionHealthChecker connectionHealthChecker,
            IChildWindowStatusMonitor childWindowStatusMonitor,
            ILorvinoContactListStore lorvinoContactListStore,
            IDialogDisplayer dialogDisplayer,
            I18n i18n)
        {
            this.connectionHealthChecker = connectionHealthChecker;
            this.lorvinoContactListStore = lorvinoContactListStore;
            this.dialogDisplayer = dialogDisplayer;
            this.i18n = i18n;
            // Window events are tagged opened or closed and kept only when they carry this
            // presentation's editor window id. The descriptor is read per event, so events before
            // any initialization, or for other presentations, are ignored. Item2 is the opened
            // flag.
            editorWindowSubscription = childWindowStatusMonitor.ChildWindowOpened.Select(windowId => (windowId, true))
                .Merge(childWindowStatusMonitor.ChildWindowClosed.Select(windowId => (windowId, false)))
                .Where(change => LorvinoDescriptor != null && change.windowId == WindowId.CreateLorvinoWindowId(LorvinoDescriptor.Lid))
                .Subscribe(change => isEditorOpen = change.Item2);
        }

        public LorvinoDescriptor LorvinoDescriptor => lorvinoDescriptor;

        public IObservable<Unit> CurrentUserRemovedFromLorvino => currentUserRemovedFromLorvino;

        public BindableCollection<LorvinoCollaboratorItem> CollaboratorItems { get; } = new BindableCollection<LorvinoCollaboratorItem>();

        /// <summary>
        /// How long an error about one collaborator stays shown.
        /// </summary>
        public TimeSpan MessageVisibileTimeSpan { get; } = TimeSpan.FromSeconds(5);

        public abstract ContributionType[] AllowedContributorTypes { get; }

        public abstract ContributionType DefaultContributorType { get; }

        /// <summary>
        /// Consulted only when removing the signed-in user, before any confirmation is shown.
        /// </summary>
        public abstract bool CanRemoveOwnUser { get; }

        public abstract bool CanModifyOwnUser { get; }

        public abstract bool CanRemoveOwnUserWhileEditorIsOpen { get; }

        public abstract I18nString CollaboratorHasNoPermissionMessage { get; }

        /// <summary>
        /// The role the next invited user gets.
        /// </summary>
        public ContributionType SelectedContributorType
        {
            get => selectedContributorType;
            set => Set(ref selectedContributorType, value);
        }

        /// <summary>
        /// The email typed in to invite.
        /// </summary>
        public string UserToAdd
        {
            get => userToAdd;
            set
            {
                if (Set(ref userToAdd, value))
                {
                    // CanInvite depends on the email, so the binding is told to re-read it, only
                    // when Set reports a change.
                    NotifyOfPropertyChange(nameof(CanInvite));
                }
            }
        }

        /// <summary>
        /// IsOnline is read on each get, so the result reflects the connection at the moment the
        /// binding asks.
        /// </summary>
        public bool CanInvite => !string.IsNullOrWhiteSpace(UserToAdd) && connectionHealthChecker.IsOnline
                                 && (CanInviteForEdit || CanInviteForComment || CanInviteForView);

        public int NumberOfCollaborators
        {
            get => numberOfCollaborators;
            set => Set(ref numberOfCollaborators, value);
        }

        public bool CanInviteForEdit
        {
            get => canInviteForEdit;
            // SetInviteRight takes the property name from this setter, so the right name is
            // announced along with CanInvite.
            set => SetInviteRight(ref canInviteForEdit, value);
        }

        public bool CanInviteForComment
        {
            get => canInviteForComment;
            set => SetInviteRight(ref canInviteForComment, value);
        }

        public bool CanInviteForView
        {
            get => canInviteForView;
            set => SetInviteRight(ref canInviteForView, value);
        }

        public bool CanRemoveCollaborators
        {
            get => canRemoveCollaborators;
            set => Set(ref canRemoveCollaborators, value);
        }

        public bool IsCollaboratorListDownloaded
        {
            get => isCollaboratorListDownloaded;
            set => Set(ref isCollaboratorListDownloaded, value);
        }

        public bool InitializingShareDialogFailedErrorMessageVisible
        {
            get => initializingShareDialogFailedErrorMessageVisible;
            set => Set(ref initializingShareDialogFailedErrorMessageVisible, value);
        }

        public bool CurrentUserHasBeenRemovedFromTheLorvinoErrorMessageVisible
        {
            get => currentUserHasBeenRemovedFromTheLorvinoErrorMessageVisible;
            set => Set(ref currentUserHasBeenRemovedFromTheLorvinoErrorMessageVisible, value);
        }

        public bool InviteCollaboratorFailedMessageVisible
        {
            get => inviteCollaboratorFailedMessageVisible;
            set => Set(ref inviteCollaboratorFailedMessageVisible, value);
        }

        public bool ChangeCollaboratorPermissionsFailedErrorMessageVisible
        {
            get => changeCollaboratorPermissionsFailedErrorMessageVisible;
            set => Set(ref changeCollaboratorPermissionsFailedErrorMessageVisible, value);
        }

        public I18nString InvitationFailedErrorMessage
        {
            get => invitationFailedErrorMessage;
            set => Set(ref invitationFailedErrorMessage, value);
        }

        /// <summary>
        /// Loads the collaborators of the presentation (and the contact list); false when offline
        /// or when the server's list could not be loaded.
        /// </summary>
        public async Task<bool> InitializeCollaboratorList(LorvinoDescriptor descriptor, bool isEditorOpen)
        {
            // The descriptor is set first so window events already filter on the new presentation.
            lorvinoDescriptor = descriptor;
            this.isEditorOpen = isEditorOpen;
            NotifyOfPropertyChange(nameof(LorvinoDescriptor));
            // The list and its status flags are reset before the online check, so an offline
            // reopen shows an empty list with the error.
            CollaboratorItems.Clear();
            NumberOfCollaborators = 0;
            IsCollaboratorListDownloaded = false;
            InitializingShareDialogFailedErrorMessageVisible = false;
            CurrentUserHasBeenRemovedFromTheLorvinoErrorMessageVisible = false;
            // Each presentation starts with the derived class's default role.
            SelectedContributorType = DefaultContributorType;

            if (!connectionHealthChecker.IsOnline)
            {
                InitializingShareDialogFailedErrorMessageVisible = true;
                return false;
            }

            // The contact list is awaited before the server list; the result is what the derived
            // class's load returns.
            contactList = await lorvinoContactListStore.GetContactListAsync();
            return await InitializeCollaboratorListFromServerAsync();
        }

        /// <summary>
        /// The contact with that email, or null when the user is not among the contacts.
        /// </summary>
        public LorvinoUserContact GetLorvinoContact(string email)
        {
            // Matching ignores letter case with ordinal comparison; a missing contact list or
            // contact collection gives null rather than an error.
            return contactList?.Contacts?.FirstOrDefault(contact =>
                string.Equals(contact.Email, email, StringComparison.OrdinalIgnoreCase));
        }

        public abstract Task<bool> InitializeCollaboratorListFromServerAsync();

        public abstract Task InviteCollaborator();

        public abstract Task ChangeCollaboratorPermissions(LorvinoCollaboratorItem collaborator, ContributionType contributionType);

        public abstract Task<bool> RemoveCollaboratorServiceCallAsync(LorvinoCollaboratorItem collaborator);

        /// <summary>
        /// Removes a collaborator. Removing oneself must be allowed (also while the editor is
        /// open) and confirmed; it is then reported by <see cref="CurrentUserRemovedFromLorvino"/>.
        /// </summary>
        public virtual async Task<RemoveCollaboratorResult> RemoveCollaboratorFromLorvino(LorvinoCollaboratorItem collaborator)
        {
            // Removing anyone else skips the checks and the confirmation.
            if (collaborator.IsCurrentUser)
            {
                // Example: with removal of oneself allowed but not while the editor is open, an
                // open editor gives Canceled without asking.
                if (!CanRemoveOwnUser || (isEditorOpen && !CanRemoveOwnUserWhileEditorIsOpen))
                {
                    return RemoveCollaboratorResult.Canceled;
                }

                // Only the cancel button, labelled No, stops the removal.
                var answer = await dialogDisplayer.ShowMessageStripeAsync(i18n.ShareDialogRemoveFromLorvino, null)
                    .WithDefaultButton(i18n.Yes)
                    .WithCancelButton(i18n.No);
                if (answer.IsCancelSelected)
                {
                    return RemoveCollaboratorResult.Canceled;
                }
            }

            // The item shows progress for the server call only.
            collaborator.IsInProgress = true;
            var removed = await RemoveCollaboratorServiceCallAsync(collaborator);
            collaborator.IsInProgress = false;
            if (!removed)
            {
                // A failed call leaves the item in the list with the derived class's no-permission
                // message.
                collaborator.ErrorMessage = CollaboratorHasNoPermissionMessage;
                return RemoveCollaboratorResult.Failed;
            }

            CollaboratorItems.Remove(collaborator);
            // Recounted from the list rather than decremented.
            NumberOfCollaborators = CollaboratorItems.Count;
            // Reported after the item is gone, so subscribers see the updated list.
            if (collaborator.IsCurrentUser)
            {
                currentUserRemovedFromLorvino.OnNext(Unit.Default);
            }

            return RemoveCollaboratorResult.Success;
        }

        /// <summary>
        /// Sets the given bool property to true now and back to false at the first of the timeout
        /// or a user input; with 5 seconds and input after 2, it hides at 2 s.
        /// </summary>
        public void ShowMessageUntilUserInputOrTimeSpan(IObservable<Unit> userInput, Expression<Func<bool>> messageVisibleProperty, int seconds)
        {
            var member = (MemberExpression)messageVisibleProperty.Body;
            var property = (PropertyInfo)member.Member;
            // The owner is found by compiling and running the expression left of the property: for
            // () => SomeFlag, that is the instance it was captured from. A static property has
            // none, so null is used.
            var owner = member.Expression == null ? null : Expression.Lambda(member.Expression).Compile().DynamicInvoke();

            property.SetValue(owner, true);
            // Take(1) ends the wait after the first signal; the timer fires off the UI thread, so
            // the reset is sent back to it.
            Observable.Timer(TimeSpan.FromSeconds(seconds))
                .Select(_ => Unit.Default)
                .Merge(userInput)
                .Take(1)
                .Subscribe(_ => Execute.OnUIThread(() => property.SetValue(owner, false)));
        }

        public virtual void Dispose()
        {
            editorWindowSubscription.Dispose();
            // Completing the streams tells their subscribers no more removals or additions will
            // come.
            addContributorStream.OnCompleted();
            currentUserRemovedFromLorvino.OnCompleted();
        }

        private void SetInviteRight(ref bool field, bool value, [CallerMemberName] string propertyName = null)
        {
            // CanInvite reads all three rights, so it is re-announced whenever one of them
            // changes.
            if (Set(ref field, value, propertyName))
            {
                NotifyOfPropertyChange(nameof(CanInvite));
            }
        }
    }
}
