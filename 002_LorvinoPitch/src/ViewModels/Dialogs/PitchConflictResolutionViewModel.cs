/*
 * Drives a dialog that resolves a save conflict on a document. It either saves the local work as a
 * separately synced copy under a new title or discards the local changes. Initialize must run
 * before the dialog is used: it stores the XML and co-edit state to save, sets the descriptor that
 * the title, parent window and logging read, preselects the copy option and proposes a unique copy
 * title. AcceptAndClose acts on the IsCopyRequired choice and sets DialogResult, while Close only
 * closes when there was no XML to save. Every log entry carries the same random process id created
 * at construction.
 */
using System.Linq;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Dialog;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Sync;
using JalleRio.Windows.Core.ViewModels.Dialogs;

namespace Lorvino.Pitch.ViewModels.Dialogs
{
    public class PitchConflictResolutionViewModel : DialogViewModelBase<PitchConflictResolutionDialogResult, PitchConflictResolutionStrategy>, IPitchConflictResolutionViewModel
    {
        private readonly IStructuredLogging structuredLogging;
        private readonly IPitchLorvinoCopier lorvinoCopier;
        private readonly ILorvinoDescriptorFilter lorvinoDescriptorFilter;
        private readonly IPreferencesDataStorage preferencesDataStorage;
        /// <summary>
        /// Random key generated once in the constructor and attached to every log entry from this
        /// instance, so the show and approval events of one dialog can be matched up.
        /// </summary>
        private readonly string processId;

        /// <summary>
        /// Local XML handed to the copier when a copy is made; whether it is null also decides
        /// IsCancellable in Initialize.
        /// </summary>
        private string? lorvinoXmlToSave;
        private bool showInLorvinoDialog;
        /// <summary>
        /// Co-edit session state forwarded unchanged to the copier together with the XML.
        /// </summary>
        private PitchLorvinoCoeditSessionState? coeditSessionStateToSave;
        private string? lorvinoTitleOfFutureCopy;
        private bool isCopyRequired;
        private bool isMakeACopyFailed;

        public PitchConflictResolutionViewModel(
            ILocalizationManager localizationManager,
            IStructuredLogging structuredLogging,
            IPitchLorvinoCopier lorvinoCopier,
            IKeyGenerator keyGenerator,
            ILorvinoDescriptorFilter lorvinoDescriptorFilter,
            IPreferencesDataStorage preferencesDataStorage) : base(localizationManager)
        {
            this.structuredLogging = structuredLogging;
            this.lorvinoCopier = lorvinoCopier;
            this.lorvinoDescriptorFilter = lorvinoDescriptorFilter;
            this.preferencesDataStorage = preferencesDataStorage;
            processId = keyGenerator.GenerateRandomKey(8);

            InitializeUI();
        }

        #region Data properties

        /// <summary>
        /// Reads LorvinoDescriptor, which is only assigned in Initialize, so this must not be read
        /// before Initialize has run.
        /// </summary>
        public string LorvinoTitle => LorvinoDescriptor.Title;

        public string? LorvinoTitleOfFutureCopy
        {
            get => lorvinoTitleOfFutureCopy;
            set
            {
                if (value == lorvinoTitleOfFutureCopy)
                {
                    return;
                }

                lorvinoTitleOfFutureCopy = value;
                NotifyOfPropertyChange();
                // IsDataValid depends on this title, so bindings to it are refreshed as well.
                NotifyOfPropertyChange(() => IsDataValid);
            }
        }

        /// <summary>
        /// True selects making a copy and false selects discarding local changes when
        /// AcceptAndClose runs.
        /// </summary>
        public bool IsCopyRequired
        {
            get => isCopyRequired;
            set
            {
                if (value == isCopyRequired)
                {
                    return;
                }

                isCopyRequired = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(() => IsDataValid);
            }
        }

        /// <summary>
        /// Raised when the copier returns null; because no DialogResult is set in that case, the
        /// dialog stays open and can show the failure.
        /// </summary>
        public bool IsMakeACopyFailed
        {
            get => isMakeACopyFailed;
            set
            {
                if (value == isMakeACopyFailed)
                {
                    return;
                }

                isMakeACopyFailed = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Valid when discarding, or when copying with a title that has at least one non-whitespace
        /// character; for example, copy required with the title "  " is invalid.
        /// </summary>
        public bool IsDataValid => !IsCopyRequired || !string.IsNullOrWhiteSpace(LorvinoTitleOfFutureCopy);

        /// <summary>
        /// Assigned only in Initialize and consulted by Close.
        /// </summary>
        public bool IsCancellable { get; private set; }

        #endregion

        #region Dialog properties

        public LorvinoDescriptor LorvinoDescriptor { get; private set; }

        /// <summary>
        /// The parent is the document's own window when Initialize asked for that, otherwise the
        /// main window.
        /// </summary>
        public override WindowId ParentWindowId => showInLorvinoDialog
            ? WindowId.CreateLorvinoWindowId(LorvinoDescriptor.Lid)
            : WindowId.MainWindow;

        #endregion

        #region Dialog result handling

        /// <summary>
        /// The result only carries the strategy the user picked.
        /// </summary>
        public override PitchConflictResolutionDialogResult CreateNewResult(PitchConflictResolutionStrategy userAction)
        {
            return new PitchConflictResolutionDialogResult
            {
                UserAction = userAction
            };
        }

        #endregion

        #region UI control

        protected override void InitializeUI()
        {
        }

        #endregion

        #region Public API

        public void Initialize(
            LorvinoDescriptor lorvinoDescriptor, 
            bool showInLorvinoDialog, 
            string? lorvinoXmlToSave,
            PitchLorvinoCoeditSessionState? coeditSessionStateToSave)
        {
            this.showInLorvinoDialog = showInLorvinoDialog;
            this.lorvinoXmlToSave = lorvinoXmlToSave;
            this.coeditSessionStateToSave = coeditSessionStateToSave;
            LorvinoDescriptor = lorvinoDescriptor;
            // Cancellable only when no XML is pending; with pending XML, Close does nothing and
            // the user must pick a strategy through AcceptAndClose.
            IsCancellable = lorvinoXmlToSave == null;
            // Copying is the preselected choice, and the title proposed on the next line is what
            // the copy gets unless the user edits it.
            IsCopyRequired = true;
            // GetUniqueName reads LorvinoDescriptor, so it has to come after the descriptor is
            // assigned above.
            LorvinoTitleOfFutureCopy = GetUniqueName();
            LogConflictAction(
                ActionLogFieldValues.Show, 
                ObjectLogFieldValues.SaveConflictResolutionDialog, 
                TriggerLogFieldValues.Software,
                LorvinoDescriptor);
        }

        /// <summary>
        /// Builds "&lt;title&gt; - &lt;user&gt; v&lt;n&gt;", where n is one more than the highest
        /// integer suffix among existing documents whose titles start with that prefix. For
        /// example, with "Deck - Kim v1" and "Deck - Kim v3" present it returns "Deck - Kim v4",
        /// and with none it returns "Deck - Kim v1".
        /// </summary>
        public virtual string GetUniqueName()
        {
            // Falls back to the account email when the first name is null, empty or whitespace.
            var userName = string.IsNullOrWhiteSpace(preferencesDataStorage.UserAccount.FirstName)
                ? preferencesDataStorage.UserAccount.Email
                : preferencesDataStorage.UserAccount.FirstName;
            var titleFormat = $"{LorvinoDescriptor.Title} - {userName} v";
            var prezisWithSimilarName = lorvinoDescriptorFilter.FindLorvinoDescriptorsByTitleStartWith(titleFormat);
            var lastAddition = 0;

            var extensionList = prezisWithSimilarName.Select(x => x.Title);

            foreach (var alreadyCreateVersion in extensionList)
            {
                // Suffixes that are not plain integers, such as "2 final", fail TryParse and are
                // ignored.
                var parseResult = int.TryParse(alreadyCreateVersion.Substring(titleFormat.Length), out var version);

                if (parseResult && version > lastAddition)
                {
                    lastAddition = version;
                }
            }

            // lastAddition starts at 0, so the first copy is numbered 1.
            return titleFormat + (lastAddition + 1);
        }

        /// <summary>
        /// Close requests are ignored while local XML is pending, so the dialog cannot be dismissed
        /// without a decision.
        /// </summary>
        public override void Close()
        {
            if (IsCancellable)
            {
                base.Close();
            }
        }

        /// <summary>
        /// Declared async void, so callers cannot await it; DialogResult is set only after the copy
        /// attempt finishes.
        /// </summary>
        public async void AcceptAndClose()
        {
            if (IsCopyRequired)
            {
                LogConflictAction(
                    ActionLogFieldValues.MakeACopyApproved, 
                    ObjectLogFieldValues.SaveConflictResolutionDialog, 
                    TriggerLogFieldValues.Sync,
                    LorvinoDescriptor);
                // Passes the pending XML and co-edit state so the copy holds the local work; a
                // null descriptor back means the copy failed.
                var copyDescriptor = await lorvinoCopier.MakeASyncedCopyAsync(
                    LorvinoDescriptor, LorvinoTitleOfFutureCopy, lorvinoXmlToSave, coeditSessionStateToSave);

                if (copyDescriptor == null)
                {
                    // No DialogResult is set here, so the dialog remains open with the failure
                    // flag raised.
                    IsMakeACopyFailed = true;
                }
                else
                {
                    // Reports the copy strategy as the dialog's result once the copy exists.
                    DialogResult = PitchConflictResolutionStrategy.MakeACopy;
                }
            }
            else
            {
                LogConflictAction(
                    ActionLogFieldValues.DiscardLocalChangesApproved,
                    ObjectLogFieldValues.SaveConflictResolutionDialog,
                    TriggerLogFieldValues.Sync,
                    LorvinoDescriptor);
                // Nothing is done with the local data here; the result tells the caller to drop
                // the local changes.
                DialogResult = PitchConflictResolutionStrategy.DiscardLocalChanges;
            }
        }

        #endregion

        #region Helper methods for logging / tracking

        /// <summary>
        /// Every entry gets the document ids, its detailed info and this instance's process id, so
        /// entries from one dialog share a key.
        /// </summary>
        private void LogConflictAction(ActionLogFieldValues actionValue, ObjectLogFieldValues objectValue,
            TriggerLogFieldValues triggerValue, LorvinoDescriptor lorvinoDescriptor)
        {
            structuredLogging.Create(actionValue, objectValue, triggerValue)
                .WithLorvinoIds(lorvinoDescriptor)
                .WithDetailedLorvinoInfo(lorvinoDescriptor)
                .WithProcessId(processId)
                .Log();
        }

        #endregion
    }
}
