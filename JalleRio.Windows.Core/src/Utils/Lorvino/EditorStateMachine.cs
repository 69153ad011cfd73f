using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;
using JalleRio.Windows.Core.Utils.Sync.CreationArgs;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Moves an opening editor through its display states. Each mapped state has a handler that
    /// returns the next state; the editor is shown each state in turn, and the run stops at a
    /// state without a handler or whose handler keeps it.
    /// </summary>
    public abstract class EditorStateMachine : IEditorStateMachine
    {
        /// <summary>
        /// The state every new editor starts in; its handler decides what the editor shows first.
        /// </summary>
        public const EditorDisplayState StartState = EditorDisplayState.TemplateDownloadAndLorvinoCreation;

        private readonly ISyncManager syncManager;
        private readonly IObjectFactory<ISyncCommand, DownloadCommandCreationArgs> downloadCommandFactory;
        private readonly IViewManager viewManager;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly Lazy<Dictionary<EditorDisplayState, Func<OpenLorvinoArgs, Task<EditorDisplayState>>>> mappings;

        protected EditorStateMachine(
            ISyncManager syncManager,
            IObjectFactory<ISyncCommand, DownloadCommandCreationArgs> downloadCommandFactory,
            IViewManager viewManager,
            IHomeScreenLoggingHelper homeScreenLoggingHelper,
            IConnectionHealthChecker connectionHealthChecker,
            IDialogDisplayer dialogDisplayer)
        {
            this.syncManager = syncManager;
            this.downloadCommandFactory = downloadCommandFactory;
            this.viewManager = viewManager;
            this.connectionHealthChecker = connectionHealthChecker;
            mappings = new Lazy<Dictionary<EditorDisplayState, Func<OpenLorvinoArgs, Task<EditorDisplayState>>>>(CreateMappings);
        }

        /// <summary>
        /// An editor already open for the presentation is brought forward and not run again.
        /// </summary>
        public virtual async Task OpenLorvinoAsync(LorvinoDescriptor lorvinoDescriptor, LorvinoOpeningMode openingMode)
        {
            var openedEditor = viewManager.GetOpenedEditor(lorvinoDescriptor.Lid);
            if (openedEditor != null)
            {
                HandleEditorAlreadyOpenedState(CreateOpenLorvinoArgs(lorvinoDescriptor, openedEditor, openingMode), openedEditor);
                viewManager.RestoreLorvinoEditorWindow(openedEditor.WindowId);
                return;
            }

            var editorViewModel = viewManager.OpenLorvinoEditor(lorvinoDescriptor, openingMode);
            var args = CreateOpenLorvinoArgs(lorvinoDescriptor, editorViewModel, openingMode);
            FollowFailedUploads(args);
            await RunAsync(args, StartState);
        }

        /// <summary>
        /// An upload of the presentation that fails while its editor is open (the editor's own
        /// priority uploads: upload for copy, conflict resolution) takes the editor to
        /// <see cref="EditorDisplayState.SyncLorvinoError"/>, whose handler decides what follows.
        /// Stops once the editor is closed (no longer active).
        /// </summary>
        protected void FollowFailedUploads(OpenLorvinoArgs args)
        {
            IDisposable subscription = null;
            subscription = args.LorvinoDescriptor.LorvinoState.SyncEvents
                .Where(syncEvent => syncEvent.Action == SyncAction.Upload && syncEvent.Result == SyncResult.Failed)
                .Subscribe(_ =>
                {
                    if (args.EditorViewModel.IsActive)
                    {
                        Execute.BeginOnUIThread(() => RunAsync(args, EditorDisplayState.SyncLorvinoError).Forget());
                    }
                    else
                    {
                        subscription?.Dispose();
                    }
                });
        }

        /// <summary>
        /// Runs the editor from <paramref name="state"/>; returns the state it settled in.
        /// </summary>
        public virtual async Task<EditorDisplayState> RunAsync(OpenLorvinoArgs args, EditorDisplayState state)
        {
            while (true)
            {
                args.EditorViewModel.EditorDisplayState = state;
                if (!mappings.Value.TryGetValue(state, out var handler))
                {
                    return state;
                }

                var nextState = await handler(args);
                if (nextState == state)
                {
                    return state;
                }

                state = nextState;
            }
        }

        /// <summary>
        /// The handlers of the base: creating and loading show the editor's loading state;
        /// downloads are queued before the sync and stay on their screen until the editor gets
        /// the sync result.
        /// </summary>
        public virtual Dictionary<EditorDisplayState, Func<OpenLorvinoArgs, Task<EditorDisplayState>>> CreateMappings()
        {
            Func<OpenLorvinoArgs, Task<EditorDisplayState>> showLoading =
                args => Task.FromResult(args.EditorViewModel.LorvinoLoadingDisplayState);

            return new Dictionary<EditorDisplayState, Func<OpenLorvinoArgs, Task<EditorDisplayState>>>
            {
                [EditorDisplayState.TemplateDownloadAndLorvinoCreation] = showLoading,
                [EditorDisplayState.LorvinoCreation] = showLoading,
                [EditorDisplayState.EditorLoading] = showLoading,
                [EditorDisplayState.Download] = args => QueueDownload(args, EditorDisplayState.Download),
                [EditorDisplayState.DownloadFromPreview] = args => QueueDownload(args, EditorDisplayState.DownloadFromPreview)
            };
        }

        /// <summary>
        /// What the rules get to know about the presentation. Onboarding presentations open
        /// read-only.
        /// </summary>
        public virtual OpenLorvinoArgs CreateOpenLorvinoArgs(LorvinoDescriptor lorvinoDescriptor, IEditorViewModel editorViewModel,
            LorvinoOpeningMode openingMode)
        {
            var isLocal = lorvinoDescriptor.IsCurrentlyLocal();
            return new OpenLorvinoArgs
            {
                LorvinoDescriptor = lorvinoDescriptor,
                EditorViewModel = editorViewModel,
                OpeningMode = openingMode,
                IsOnline = connectionHealthChecker.IsOnline,
                CanEdit = lorvinoDescriptor.CanEdit && !IsOnboardingLorvino(lorvinoDescriptor),
                IsNotDownloaded = !isLocal && !lorvinoDescriptor.IsDownloaded,
                IsOlderVersionDownloaded = !isLocal && lorvinoDescriptor.IsDownloaded
                                           && lorvinoDescriptor.OnlineLastModifiedAt > lorvinoDescriptor.LastModifiedAt
            };
        }

        protected abstract bool IsOnboardingLorvino(LorvinoDescriptor descriptor);

        protected abstract void HandleEditorAlreadyOpenedState(OpenLorvinoArgs args, IEditorViewModel editorViewModel);

        private Task<EditorDisplayState> QueueDownload(OpenLorvinoArgs args, EditorDisplayState downloadState)
        {
            syncManager.AddPriorityCommand(downloadCommandFactory.Create(new DownloadCommandCreationArgs(args.LorvinoDescriptor)));
            return Task.FromResult(downloadState);
        }
    }
}
