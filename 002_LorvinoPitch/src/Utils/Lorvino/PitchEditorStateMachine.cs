/*
 * Adds Pitch behaviour to the base editor state machine's table, which maps each display state to
 * an async handler that takes the open arguments and returns the next display state. Creating from
 * a template first pauses background template sync and subscribes a resume action to the
 * creation-finished stream. If organisation templates remain to download while online, creation
 * goes to a delayed state. That state shows a sync-in-progress dialog without awaiting it and
 * returns the loading state, and the dialog's continuation can later reset the editor to
 * NoLorvino. Upload, sync-failure and version-conflict states queue uploads, show dialogs or ask
 * the conflict resolver, and use the result to choose the next state.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.Lorvino;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.TemplateUpdate;
using Lorvino.Pitch.ViewModels;
using JalleRio.Windows.Common.Factory;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Core.Utils.Sync.CreationArgs;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Pitch.Utils.Lorvino
{
    public class PitchEditorStateMachine : EditorStateMachine
    {
        private readonly IInitialEditorStateLookup initialEditorStateLookup;
        private readonly ISyncManager syncManager;
        private readonly IPitchViewManager viewManager;
        private readonly IPitchDialogDisplayer dialogDisplayer;
        private readonly IObjectFactory<ISyncCommand, UploadCommandCreationArgs> uploadCommandFactory;
        private readonly IPitchConflictResolver conflictResolver;
        private readonly IPitchOnboardingProvider pitchOnboardingProvider;
        private readonly IPitchTemplateUpdater templateUpdater;
        private readonly ISchedulerHelper schedulerHelper;
        private readonly ILorvinoCreationFinishedStream lorvinoCreationFinishedStream;

        /// <summary>
        /// Several dependencies go both to the base constructor and to private fields here, so the
        /// Pitch handlers reach the same sync manager, view manager and dialog displayer that the
        /// base class uses.
        /// </summary>
        public PitchEditorStateMachine(IInitialEditorStateLookup initialEditorStateLookup, ISyncManager syncManager,
            IObjectFactory<ISyncCommand, DownloadCommandCreationArgs> downloadCommandFactory,
            IPitchViewManager viewManager,
            IHomeScreenLoggingHelper homeScreenLoggingHelper, IConnectionHealthChecker connectionHealthChecker,
            IPitchDialogDisplayer dialogDisplayer,
            IObjectFactory<ISyncCommand, UploadCommandCreationArgs> uploadCommandFactory,
            IPitchConflictResolver conflictResolver,
            IPitchOnboardingProvider pitchOnboardingProvider,
            IPitchTemplateUpdater templateUpdater,
            ISchedulerHelper schedulerHelper,
            ILorvinoCreationFinishedStream lorvinoCreationFinishedStream)
            : base(syncManager, downloadCommandFactory, viewManager, homeScreenLoggingHelper, connectionHealthChecker,
                dialogDisplayer)
        {
            this.initialEditorStateLookup = initialEditorStateLookup;
            this.syncManager = syncManager;
            this.viewManager = viewManager;
            this.dialogDisplayer = dialogDisplayer;
            this.uploadCommandFactory = uploadCommandFactory;
            this.conflictResolver = conflictResolver;
            this.pitchOnboardingProvider = pitchOnboardingProvider;
            this.templateUpdater = templateUpdater;
            this.schedulerHelper = schedulerHelper;
            this.lorvinoCreationFinishedStream = lorvinoCreationFinishedStream;
        }

        /// <summary>
        /// Starts from the base mappings and replaces or adds entries for five states. Any state
        /// not assigned here keeps whatever handler the base table gave it.
        /// </summary>
        public override Dictionary<EditorDisplayState, Func<OpenLorvinoArgs, Task<EditorDisplayState>>> CreateMappings()
        {
            var mappings = base.CreateMappings();

            mappings[EditorDisplayState.TemplateDownloadAndLorvinoCreation] = async (args) =>
            {
                // This runs before the initial-state lookup, so background template sync is
                // already stopped when the lookup happens. A true result means templates are still
                // pending while online, so creation is postponed.
                bool shouldCreateDelayed = await StopBackgroundTemplateSyncOnLorvinoCreationAndScheduleContinuation(args);
                if (shouldCreateDelayed)
                {
                    return EditorDisplayState.DelayedLorvinoCreation;
                }

                var baseScreen = await initialEditorStateLookup.GetInitialEditorStateAsync(args);
                // The lookup's generic EditorLoading is replaced by the view model's own loading
                // state. Any other lookup result, such as UploadForCopy or Download, passes
                // through unchanged.
                return baseScreen == EditorDisplayState.EditorLoading ? args.EditorViewModel.LorvinoLoadingDisplayState : baseScreen;
            };

            mappings[EditorDisplayState.DelayedLorvinoCreation] = (args) =>
            {
                // The dialog task is not awaited, so this handler returns the loading state at
                // once while the dialog stays open. The dialog's continuation may later overwrite
                // the display state with NoLorvino.
                ShowTemplateSyncInProgressDialogInEditor(args).Forget();
                return Task.FromResult(args.EditorViewModel.LorvinoLoadingDisplayState);
            };

            // Queues a priority upload of the descriptor and moves straight to LorvinoCreation
            // without waiting for the upload to finish.
            mappings[EditorDisplayState.UploadForCopy] = async (args) =>
            {
                var lorvinoDescriptor = args.LorvinoDescriptor;
                var uploadCommand = uploadCommandFactory.Create(
                    new UploadCommandCreationArgs(lorvinoDescriptor, false));
                syncManager.AddPriorityCommand(uploadCommand);

                // Task.FromResult is awaited only to fit the async lambda, and the result is
                // available immediately.
                return await Task.FromResult(EditorDisplayState.LorvinoCreation);
            };

            mappings[EditorDisplayState.SyncLorvinoError] = async (args) =>
            {
                LorvinoSyncFailureDialogResult dialogResult = await dialogDisplayer.ShowSyncLorvinoFailedAsync(args.EditorViewModel);
                // Retrying loops back to UploadForCopy, which queues another priority upload for
                // the same descriptor. Declining leaves the editor in the loaded state.
                return dialogResult.IsRetrying
                    ? EditorDisplayState.UploadForCopy
                    : EditorDisplayState.EditorLoaded;
            };

            mappings[EditorDisplayState.VersionConflictError] = async (args) =>
            {
                // The view model is passed with an as-cast, so a view model that is not a
                // PitchEditorViewModel reaches the resolver as null.
                var strategy = 
                    await conflictResolver.ResolveConflictInEditorAsync(
                        args.EditorViewModel.LorvinoDescriptor, args.EditorViewModel as PitchEditorViewModel);

                // ResolveById keeps the loaded editor, the four grouped strategies all re-enter
                // LorvinoCreation, and Cancel returns to the loading state. An enum value not
                // listed here throws instead of falling through to a state.
                switch (strategy)
                {
                    case PitchConflictResolutionStrategy.ResolveById:
                        return EditorDisplayState.EditorLoaded;
                    case PitchConflictResolutionStrategy.OverrideRemote:
                    case PitchConflictResolutionStrategy.RefreshCremaUrl:
                    case PitchConflictResolutionStrategy.MakeACopy:
                    case PitchConflictResolutionStrategy.DiscardLocalChanges:
                        return EditorDisplayState.LorvinoCreation;
                    case PitchConflictResolutionStrategy.Cancel:
                        return args.EditorViewModel.LorvinoLoadingDisplayState;
                    default:
                        throw new NotImplementedException($"{strategy} is not handled.");
                }
            };
            return mappings;
        }

        /// <summary>
        /// On ReloadEditor the editor is reloaded and reset to NoLorvino. Any other dialog action
        /// leaves the state unchanged.
        /// </summary>
        public virtual Task ShowTemplateSyncInProgressDialogInEditor(OpenLorvinoArgs args)
        {
            // The continuation reads Result, which rethrows if the dialog task faulted. The method
            // returns the continuation, so awaiting it waits for the dialog and for any reload and
            // reset.
            return dialogDisplayer.ShowTemplateSyncInProgressDialogInEditorAsync(args.LorvinoDescriptor)
                .ContinueWith(continuationTask =>
                {
                    var dialogResult = continuationTask.Result;
                    if(dialogResult.Action == PitchTemplateDialogUserAction.ReloadEditor)
                    {
                        args.EditorViewModel.ReloadEditor();
                        args.EditorViewModel.EditorDisplayState = EditorDisplayState.NoLorvino;
                    }

                    return continuationTask;
                });
        }

        /// <summary>
        /// The work runs through Task.Run. Only CreateFromTemplate pauses sync. Every other opening
        /// mode returns false and leaves background template sync untouched.
        /// </summary>
        public virtual Task<bool> StopBackgroundTemplateSyncOnLorvinoCreationAndScheduleContinuation(OpenLorvinoArgs args)
        {
            return Task.Run(() =>
            {
                if (args.OpeningMode == LorvinoOpeningMode.CreateFromTemplate)
                {
                    // The resume subscription is set up before sync is stopped, so the resume
                    // action is in place for when creation of this descriptor finishes. It is
                    // delivered on the timer scheduler.
                    lorvinoCreationFinishedStream.GetCreationFinishedStream(args.LorvinoDescriptor)
                        .ObserveOn(schedulerHelper.TimerScheduler)
                        .Subscribe(_ => { templateUpdater.ResumeBackgroundTemplateSync(); });
                    templateUpdater.StopBackgroundTemplateSync();
                    // Example: with templates left but IsOnline false this returns false, so
                    // creation proceeds immediately even though sync stays paused until creation
                    // finishes.
                    return templateUpdater.AreOrgTemplatesLeftToDownload && args.IsOnline;
                }

                return false;
            });
        }

        protected override bool IsOnboardingLorvino(LorvinoDescriptor descriptor)
        {
            return pitchOnboardingProvider.IsOnboardingLorvino(descriptor);
        }

        protected override void HandleEditorAlreadyOpenedState(
            OpenLorvinoArgs args, IEditorViewModel editorViewModel)
        {
            // The presenter view opens only when an already open editor is reopened in
            // NewTabInPresenterMode and implements IPitchEditorViewModel. Otherwise nothing
            // happens.
            if (args.OpeningMode == LorvinoOpeningMode.NewTabInPresenterMode &&
                editorViewModel is IPitchEditorViewModel pitchEditor)
            {
                viewManager.OpenPresenterView(pitchEditor.PresenterViewModel);
            }
        }
    }
}
