using System;
using System.Reactive.Linq;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Utils
{
    /// <summary>
    /// Closes an editor window only once its changes are saved: the editor is asked to save, and
    /// the window closes when the presentation reports nothing unsaved within
    /// <see cref="TimeToWaitForSaving"/>. Otherwise the user goes back to the editor, and closing
    /// again (or <see cref="RetrySave"/>) tries once more.
    /// </summary>
    public abstract class EditorClosingHandler : IEditorClosingHandler
    {
        private readonly IStructuredLogging structuredLogging;
        private readonly ISchedulerHelper schedulerHelper;
        private bool isSavingBeforeClose;
        private EditorDisplayState displayStateBeforeClosing;

        protected EditorClosingHandler(IStructuredLogging structuredLogging, IDialogDisplayer dialogDisplayer, ISchedulerHelper schedulerHelper)
        {
            this.structuredLogging = structuredLogging;
            this.schedulerHelper = schedulerHelper;
        }

        public IEditorViewModel EditorViewModel { get; set; }

        public LorvinoDescriptor LorvinoDescriptor => EditorViewModel?.LorvinoDescriptor;

        public bool HasUnsavedChanges => LorvinoDescriptor != null && SaveNeeded;

        public abstract TimeSpan TimeToWaitForSaving { get; }

        public abstract bool SaveNeeded { get; }

        /// <summary>
        /// Asks the editor to save its changes now.
        /// </summary>
        public abstract void TriggerEditorSave();

        public virtual void SaveBeforeClose()
        {
            // A close asked for again while the save runs is already being handled.
            if (isSavingBeforeClose)
            {
                return;
            }

            if (!HasUnsavedChanges)
            {
                CloseEditorWindow();
                return;
            }

            isSavingBeforeClose = true;
            displayStateBeforeClosing = EditorViewModel.EditorDisplayState;
            HandleSaveNeededBeforeClose();
        }

        /// <summary>
        /// Shows the editor as it was before closing began; the user can go on editing.
        /// </summary>
        public virtual void GoBackToEditor()
        {
            isSavingBeforeClose = false;
            if (EditorViewModel.EditorDisplayState != displayStateBeforeClosing)
            {
                EditorViewModel.EditorDisplayState = displayStateBeforeClosing;
            }
        }

        /// <summary>
        /// Saves again after a save before closing did not finish, and closes when it does.
        /// </summary>
        public virtual void RetrySave()
        {
            isSavingBeforeClose = true;
            HandleSaveNeededBeforeClose();
        }

        public virtual void CloseEditorWindow()
        {
            isSavingBeforeClose = false;
            EditorViewModel.CloseAnyway();
        }

        protected virtual void HandleSaveNeededBeforeClose()
        {
            // The wait starts before the save is triggered, so a quick clean signal is not missed.
            LorvinoDescriptor.LorvinoState.SaveNeededStream
                .TakeFirstWithTimeout(saveNeeded => !saveNeeded, TimeToWaitForSaving, schedulerHelper.TimerScheduler)
                .Select(_ => true)
                // A save can finish without the stream telling it in time: only changes still
                // unsaved count as a failure.
                .Catch((TimeoutException _) => Observable.Return(!HasUnsavedChanges))
                .ObserveOn(schedulerHelper.UIScheduler)
                .Subscribe(saved =>
                {
                    if (saved)
                    {
                        CloseEditorWindow();
                    }
                    else
                    {
                        HandleSaveChangesFailedBeforeClose();
                    }
                });

            TriggerEditorSave();
        }

        protected virtual void HandleSaveChangesFailedBeforeClose()
        {
            structuredLogging.CreateLogEntry(ActionLogFieldValues.Save, ObjectLogFieldValues.Editor, TriggerLogFieldValues.Automatic)
                .LogWithStatus(StatusLogFieldValues.Failed);
            GoBackToEditor();
        }
    }
}
