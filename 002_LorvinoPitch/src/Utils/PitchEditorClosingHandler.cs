/*
 * Drives the Pitch editor's close and reload flows on top of the shared closing handler. It
 * signals the editor page through EditorViewModel.OnNext messages, watches the descriptor's
 * save-needed stream, and after a save queues a priority upload through the sync manager. The
 * reload path starts at SaveBeforeReload: it waits up to five seconds for the editor to report a
 * finished save, holds the reload for at least two seconds, then resets the view model into its
 * loading state. A failed save shows a dialog; retry loops back into SaveBeforeReload and the
 * other choice closes the window.
 */
using System;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.Lorvino;
using Lorvino.Pitch.Utils.Cef.Generated;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Core.Utils.Sync.CreationArgs;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using JalleRio.Windows.Common.Factory;

namespace Lorvino.Pitch.Utils
{
    public class PitchEditorClosingHandler : EditorClosingHandler, IPitchEditorClosingHandler
    {
        /// <summary>
        /// Fifteen seconds for an ordinary close save, five for the save before a reload, and at
        /// least two before any reload starts, even when nothing needed saving.
        /// </summary>
        private static readonly TimeSpan TimeToWaitForNormalSaving = TimeSpan.FromSeconds(15);
        private static readonly TimeSpan MinimumTimeToWaitForSaveCompletionBeforeReload = TimeSpan.FromSeconds(2);
        private static readonly TimeSpan TimeToWaitForSavingBeforeReload = TimeSpan.FromSeconds(5);

        private readonly IPitchDialogDisplayer dialogDisplayer;
        private readonly IObjectFactory<ISyncCommand, UploadCommandCreationArgs> uploadCommandFactory;
        private readonly ISyncManager syncManager;
        private readonly ISchedulerHelper schedulerHelper;
        private readonly IConnectionHealthChecker connectionHealthChecker;

        public PitchEditorClosingHandler(
            IStructuredLogging structuredLogging,
            IPitchDialogDisplayer dialogDisplayer,
            IObjectFactory<ISyncCommand, UploadCommandCreationArgs> uploadCommandFactory,
            ISyncManager syncManager,
            ISchedulerHelper schedulerHelper,
            IConnectionHealthChecker connectionHealthChecker) 
            : base(structuredLogging, dialogDisplayer, schedulerHelper)
        {
            this.dialogDisplayer = dialogDisplayer;
            this.uploadCommandFactory = uploadCommandFactory;
            this.syncManager = syncManager;
            this.schedulerHelper = schedulerHelper;
            this.connectionHealthChecker = connectionHealthChecker;
        }

        public override TimeSpan TimeToWaitForSaving => TimeToWaitForNormalSaving;

        public override bool SaveNeeded => LorvinoDescriptor.LorvinoState.SaveNeeded;

        public override void TriggerEditorSave()
        {
            // Closing is flagged to the page before the save is requested, and GoBackToEditor
            // clears the flag again.
            EditorViewModel.OnNext(NativeToJsApi.IsClosing(true));
            EditorViewModel.OnNext(NativeToJsApi.TriggerSave());    
        }

        public override void GoBackToEditor()
        {
            EditorViewModel.OnNext(NativeToJsApi.IsClosing(false));
            base.GoBackToEditor();
        }

        public override void RetrySave()
        {
            EditorViewModel.EditorDisplayState = EditorDisplayState.LoadingEditorBeforeSaving;
            base.RetrySave();
        }

        public virtual void SaveBeforeReload()
        {
            // With nothing unsaved, the reload still waits the two-second minimum on the timer
            // scheduler before running.
            if (HasUnsavedChanges)
                HandleSaveNeededBeforeReload();
            else
            {
                Observable.Timer(MinimumTimeToWaitForSaveCompletionBeforeReload, schedulerHelper.TimerScheduler).Subscribe(_ => HandleChangesHaveBeenSavedBeforeReload());
            }
        }

        public virtual void HandleSaveNeededBeforeReload()
        {
            var timeMeasure = schedulerHelper.StartTimeMeasure();
            // Subscribes before TriggerEditorSave at the end, so a save-completed value the editor
            // reports right after the request reaches this subscription. The first false on the
            // stream counts as success, and no false within five seconds raises the timeout
            // handled below.
            LorvinoDescriptor.LorvinoState.SaveNeededStream.TakeFirstWithTimeout(nextSaveNeeded => !nextSaveNeeded, TimeToWaitForSavingBeforeReload, schedulerHelper.TimerScheduler)
                .Catch((TimeoutException _) =>
            {
                // After a timeout the unsaved-changes flag is checked again, so a save that
                // finished without a false reaching the stream still reloads instead of showing
                // the failure dialog.
                if (HasUnsavedChanges)
                {
                    HandleSaveChangesFailedBeforeReload();
                }
                else
                {
                    HandleChangesHaveBeenSavedBeforeReload();
                }

                // Completing empty means the success branch below never runs after a timeout, so
                // the reload is handled only once, and the time measure is not needed.
                timeMeasure.Dispose();
                return Observable.Empty<bool>();
            }).Subscribe(_ =>
            {
                // A save that completes quickly is held until the time measure's two-second
                // minimum, then the reload runs and the measure is disposed.
                timeMeasure.NotifyWhenTimePassed(MinimumTimeToWaitForSaveCompletionBeforeReload).Subscribe(__ =>
                {
                    HandleChangesHaveBeenSavedBeforeReload();
                    timeMeasure.Dispose();
                });
            });

            TriggerEditorSave();
        }

        public virtual void HandleSaveChangesFailedBeforeReload()
        {
            var closeOrRetryResult = dialogDisplayer.ShowSaveLorvinoFailedBeforeReload(EditorViewModel);

            // Retry re-enters SaveBeforeReload, which checks HasUnsavedChanges afresh, so the
            // dialog can come back as often as the user retries.
            if (closeOrRetryResult.IsRetrying)
            {
                SaveBeforeReload();
            }
            else
            {
                CloseEditorWindow();
            }
        }

        public virtual void HandleChangesHaveBeenSavedBeforeReload()
        {
            // The upload is queued before the view model switches to the latest thumbnail, no
            // opening mode and the Loading state.
            SyncLorvino();
            EditorViewModel.UseLatestThumbnail();
            EditorViewModel.OpeningMode = LorvinoOpeningMode.None;
            EditorViewModel.EditorDisplayState = EditorDisplayState.Loading;
        }

        private void SyncLorvino()
        {
            // Subscribing for upload status first means the view model is already listening when
            // the priority upload command for this descriptor is added.
            EditorViewModel.SubscribeToLorvinoDescriptorForUploadStatus();
            var uploadCommand = uploadCommandFactory.Create(new UploadCommandCreationArgs(LorvinoDescriptor));
            syncManager.AddPriorityCommand(uploadCommand);
        }
    }
}
