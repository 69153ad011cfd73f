/*
 * Holds the privacy dialog's state and sends a change of level to the online service.
 * InitializeAsync is called first: it stores the descriptor and the choice of parent window, sets
 * the offline and load-failure flags, and maps the descriptor's level to the dialog's two choices.
 * A radio button's setter then starts ApplyNewPrivacyAsync without awaiting it. That method checks
 * its guards and the connection, calls the service, and on success updates both the shown setting
 * and the descriptor. The two failure flags together make up HasError.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Dialogs;
using Lorvino.Pitch.Interfaces.ViewModels;

namespace Lorvino.Pitch.ViewModels.Dialogs
{
    /// <summary>
    /// Shows whether a presentation's online copy is private or public and changes it. Only a
    /// presentation with an online copy has a privacy level, and it can only be changed online.
    /// </summary>
    public class PitchPrivacyDialogViewModel : DialogViewModelBase<PitchPrivacyDialogResult, PitchPrivacyUserAction>, IPitchPrivacyDialogViewModel
    {
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly ILorvinoService lorvinoService;
        /// <summary>
        /// Set by InitializeAsync. Its PrivacyLevel is written back after a successful change, so
        /// the caller's descriptor matches the new level.
        /// </summary>
        private LorvinoDescriptor lorvinoDescriptor;
        private bool showInEditorWindow;
        /// <summary>
        /// True only while InitializeAsync runs, so any call of ApplyNewPrivacyAsync in that window
        /// returns at once.
        /// </summary>
        private bool initializing;
        private bool failedToModifyVisible;
        private bool failedToLoadVisible;
        private bool offlineMessageVisible;
        private string title;
        private OnlinePrivacyLevels privacySetting;

        public PitchPrivacyDialogViewModel(ILocalizationManager localizationManager, IConnectionHealthChecker connectionHealthChecker,
            ILorvinoService lorvinoService)
            : base(localizationManager)
        {
            this.connectionHealthChecker = connectionHealthChecker;
            this.lorvinoService = lorvinoService;
        }

        /// <summary>
        /// Reads lorvinoDescriptor.Lid only when showInEditorWindow is true, so that case needs
        /// InitializeAsync to have run.
        /// </summary>
        public override WindowId ParentWindowId => showInEditorWindow
            ? WindowId.CreateLorvinoWindowId(lorvinoDescriptor.Lid)
            : WindowId.MainWindow;

        public bool Initializing
        {
            get => initializing;
            private set => Set(ref initializing, value);
        }

        public bool FailedToModifyVisible
        {
            get => failedToModifyVisible;
            private set
            {
                if (Set(ref failedToModifyVisible, value))
                {
                    // HasError is derived from both failure flags, so each flag's setter raises
                    // HasError's change only when its own value actually changes.
                    NotifyOfPropertyChange(() => HasError);
                }
            }
        }

        public bool FailedToLoadVisible
        {
            get => failedToLoadVisible;
            private set
            {
                if (Set(ref failedToLoadVisible, value))
                {
                    NotifyOfPropertyChange(() => HasError);
                }
            }
        }

        public bool HasError => FailedToModifyVisible || FailedToLoadVisible;

        public bool OfflineMessageVisible
        {
            get => offlineMessageVisible;
            private set => Set(ref offlineMessageVisible, value);
        }

        public string Title
        {
            get => title;
            private set => Set(ref title, value);
        }

        public OnlinePrivacyLevels PrivacySetting
        {
            get => privacySetting;
            private set
            {
                if (Set(ref privacySetting, value))
                {
                    // Both radio properties derive from PrivacySetting, so they are notified again
                    // whenever it changes, including after a successful ApplyNewPrivacyAsync.
                    NotifyOfPropertyChange(() => PrivateLorvinoRadioButton);
                    NotifyOfPropertyChange(() => PublicLorvinoRadioButton);
                }
            }
        }

        /// <summary>
        /// Bound by name to the view's radio button.
        /// </summary>
        public bool PrivateLorvinoRadioButton
        {
            get => PrivacySetting == OnlinePrivacyLevels.Private;
            // Checking gives Private and unchecking gives Public. The task is not awaited, so its
            // outcome shows only through PrivacySetting and the flags. The getter keeps the old
            // value until the service confirms the change.
            set => ApplyNewPrivacyAsync(value ? OnlinePrivacyLevels.Private : OnlinePrivacyLevels.Public).Forget();
        }

        /// <summary>
        /// Bound by name to the view's other radio button; checking it unchecks the private one,
        /// whose setter applies the change.
        /// </summary>
        public bool PublicLorvinoRadioButton => PrivacySetting == OnlinePrivacyLevels.Public;

        /// <summary>
        /// The level is read from the descriptor, which the sync keeps in step with the online
        /// copy; a presentation without an online copy, or with an unknown level, fails to load.
        /// </summary>
        public Task InitializeAsync(LorvinoDescriptor lorvinoDescriptor, bool showInEditorWindow)
        {
            // Initializing stays true across the assignments below, so that ApplyNewPrivacyAsync
            // returns early during them.
            Initializing = true;
            this.lorvinoDescriptor = lorvinoDescriptor;
            this.showInEditorWindow = showInEditorWindow;
            Title = lorvinoDescriptor.Title;
            // The connection is read once here, and ApplyNewPrivacyAsync reads it again on each
            // attempt.
            OfflineMessageVisible = !connectionHealthChecker.IsOnline;

            // Without a valid Oid there is no online copy, so the mapping is skipped and the
            // result is null. For example, Discoverable gives Public, while Undefined or Unknown
            // give null.
            var onlinePrivacy = lorvinoDescriptor.Oid.IsValid() ? ToOnlinePrivacyLevel(lorvinoDescriptor.PrivacyLevel) : null;
            FailedToLoadVisible = onlinePrivacy == null;
            // A failed load still needs a value to show, so Private is used. FailedToLoadVisible
            // then blocks every change.
            PrivacySetting = onlinePrivacy ?? OnlinePrivacyLevels.Private;

            Initializing = false;
            return Task.CompletedTask;
        }

        public async Task ApplyNewPrivacyAsync(OnlinePrivacyLevels newPrivacy)
        {
            // Returns during initialization, after a failed load, or when the chosen level is
            // already the current one.
            if (Initializing || FailedToLoadVisible || newPrivacy == PrivacySetting)
            {
                return;
            }

            // Clears an earlier failure before the new attempt, so the message reflects only the
            // latest attempt.
            FailedToModifyVisible = false;
            OfflineMessageVisible = !connectionHealthChecker.IsOnline;
            // When offline, no call is made and the setting stays as it was. The offline message
            // is the only feedback.
            if (OfflineMessageVisible)
            {
                return;
            }

            // Discoverable is never written back. A Discoverable copy that is switched to Private
            // and back therefore ends as Public.
            var privacyLevel = newPrivacy == OnlinePrivacyLevels.Private ? DesktopPrivacyLevel.OnlyLorvinoOwner : DesktopPrivacyLevel.Public;
            if (await lorvinoService.ChangePrivacyAsync(lorvinoDescriptor.Oid, privacyLevel))
            {
                PrivacySetting = newPrivacy;
                // Keeps the descriptor in step, so a later InitializeAsync on the same descriptor
                // maps to the new setting.
                lorvinoDescriptor.PrivacyLevel = privacyLevel;
            }
            else
            {
                // The setting is left unchanged, so the radio buttons still follow the level the
                // service last confirmed.
                FailedToModifyVisible = true;
            }
        }

        public override PitchPrivacyDialogResult CreateNewResult(PitchPrivacyUserAction userAction)
        {
            return new PitchPrivacyDialogResult { Action = userAction, IsDialogClosedUsingTheKeyboard = IsDialogClosedUsingTheKeyboard };
        }

        protected override void InitializeUI()
        {
        }

        /// <summary>
        /// Folds the desktop levels into the dialog's two choices. Null marks a level with no
        /// matching choice: Undefined, Unknown or any other value. InitializeAsync treats null as a
        /// load failure.
        /// </summary>
        private static OnlinePrivacyLevels? ToOnlinePrivacyLevel(DesktopPrivacyLevel privacyLevel)
        {
            switch (privacyLevel)
            {
                case DesktopPrivacyLevel.OnlyLorvinoOwner:
                    return OnlinePrivacyLevels.Private;
                case DesktopPrivacyLevel.Public:
                case DesktopPrivacyLevel.Discoverable:
                    return OnlinePrivacyLevels.Public;
                default:
                    return null;
            }
        }
    }
}
