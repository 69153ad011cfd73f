/*
 * Supplies the collaborators that the sync tests wire into the real sync classes. SyncFakes
 * implements many platform interfaces at once with inert members, roots every file path in one
 * fresh temporary folder, and is passed wherever a logger, connection checker, path provider,
 * presentation list, closing handler or dialog stack is required. SyncMachine and SyncEditor
 * derive from the real editor state machine and editor view model, pass null for dependencies the
 * tests do not supply, and SyncEditor records every display state it is given. SyncDialogs answers
 * the conflict and sync-failure dialogs at once and throws from every other Show method, so a test
 * fails if an unexpected dialog opens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Logging;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Dialog;
using Lorvino.Pitch.Models.Enums;
using Lorvino.Pitch.Models.TemplateUpdate;
using Lorvino.Pitch.Utils.Lorvino;
using Lorvino.Pitch.Utils.Sync;
using Lorvino.Pitch.ViewModels.Dialogs;
using Lorvino.Tests.Core;

namespace Lorvino.Tests.Sync
{
    /// <summary>
    /// The machine, with the follow-up of failed uploads that OpenLorvinoAsync starts (its view
    /// manager needs WPF).
    /// </summary>
    internal class SyncMachine : PitchEditorStateMachine
    {
        /// <summary>
        /// One factory instance fills two of the base constructor's parameters, and the
        /// dependencies the tests do not supply are passed as null.
        /// </summary>
        public SyncMachine(PitchInitialEditorStateLookup lookup, ISyncManager syncManager, PitchSyncCommandFactory factory,
            IConnectionHealthChecker online, IPitchDialogDisplayer dialogs, PitchConflictResolver resolver)
            : base(lookup, syncManager, factory, null, null, online, dialogs, factory, resolver, null, null, null, null)
        {
        }

        /// <summary>
        /// Exposes FollowFailedUploads to the tests, which call it before RunAsync so the follow-up
        /// is in place by the time the upload fails.
        /// </summary>
        public void Follow(OpenLorvinoArgs args) => FollowFailedUploads(args);
    }

    internal class SyncEditor : EditorViewModel
    {
        /// <summary>
        /// The one SyncFakes object fills several constructor parameters because it implements many
        /// interfaces; each editor gets its own SchedulerHelper.
        /// </summary>
        public SyncEditor(SyncFakes fakes) : base(null, fakes, null, null, fakes, null, fakes, new SchedulerHelper())
        {
        }

        /// <summary>
        /// Every value set through EditorDisplayState, in order and with repeats kept, so a test
        /// can assert the whole sequence the editor went through.
        /// </summary>
        public List<EditorDisplayState> Shown { get; } = new List<EditorDisplayState>();
        /// <summary>
        /// Fixed at Unknown; the refused-upload test expects Unknown in the recorded sequence
        /// between LorvinoCreation and SyncLorvinoError.
        /// </summary>
        public override EditorDisplayState LorvinoLoadingDisplayState => EditorDisplayState.Unknown;
        public override bool IsStartedInPresentMode => false;

        public override EditorDisplayState EditorDisplayState
        {
            get => base.EditorDisplayState;
            // Stores through the base property first and records the result of that assignment,
            // which is the assigned value, so the getter always reports the last state set.
            set => Shown.Add(base.EditorDisplayState = value);
        }
    }

    /// <summary>
    /// The dialogs the sync shows, answered as a user would: "make a copy", and "close" after a
    /// failure.
    /// </summary>
    internal class SyncDialogs : IPitchDialogDisplayer
    {
        /// <summary>
        /// Builds a new NotSupportedException on each access; it is thrown by every dialog these
        /// tests are not meant to open.
        /// </summary>
        private static Exception No => new NotSupportedException();
        private readonly ViewModelFakes translations;
        /// <summary>
        /// Called once per conflict, so each conflict gets a new view model rather than one reused
        /// after it has closed.
        /// </summary>
        private readonly Func<PitchConflictResolutionViewModel> createConflictDialog;

        static SyncDialogs()
        {
            // The dialogs' images are pack URIs, a scheme WPF registers.
            if (!UriParser.IsKnownScheme("pack"))
            {
                // Registers the scheme only when it is missing, because UriParser.Register throws
                // if the scheme is already registered in the process; -1 means the scheme has no
                // default port.
                UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
            }
        }

        public SyncDialogs(ViewModelFakes translations, Func<PitchConflictResolutionViewModel> createConflictDialog)
        {
            this.translations = translations;
            this.createConflictDialog = createConflictDialog;
        }

        public Task<PitchConflictResolutionDialogResult> ShowLorvinoSynchronizationConflictAsync(LorvinoDescriptor lorvinoDescriptor, bool isInEditor,
            string lorvinoXmlToSave, PitchLorvinoCoeditSessionState lorvinoCoeditSessionState)
        {
            var dialog = createConflictDialog();
            dialog.Initialize(lorvinoDescriptor, isInEditor, lorvinoXmlToSave, lorvinoCoeditSessionState);
            // The dialog is answered before its result is awaited, so no interaction is needed for
            // the returned task to carry the accepted answer.
            dialog.AcceptAndClose();
            return dialog.WaitForResultAsync();
        }

        public Task<LorvinoSyncFailureDialogResult> ShowSyncLorvinoFailedAsync(IEditorViewModel editorViewModel)
        {
            // The translations object fills both text-related parameters; the editor is the one
            // whose sync failed.
            var dialog = new PitchSyncLorvinoFailedViewModel(translations, translations, editorViewModel);
            // Uses the fallback button rather than DefaultButtonClick or Accept, which SyncTests
            // shows to produce a retrying result.
            dialog.FallbackButtonClick();
            return dialog.WaitForResultAsync();
        }

        /// <summary>
        /// Never emits and never completes, so subscribers to dialog open and close events simply
        /// wait; IsDialogOpened stays false to match.
        /// </summary>
        public IObservable<Unit> DialogRequested => Observable.Never<Unit>();
        public IObservable<Unit> DialogClosed => Observable.Never<Unit>();
        public bool IsDialogOpened => false;
        public IFluentMessageBox ShowMessageStripeAsync(I18nString message, I18nString title) => throw No;
        public void ShowInsertMediaWithConversionOfflineErrorMessage(Lid lid) => throw No;
        public ShareDialogResult ShowShareDialogInEditor(LorvinoDescriptor d, ShareSection section) => throw No;
        public Task<ShareDialogResult> ShowShareDialogInMainWindowAsync(LorvinoDescriptor d, ShareSection section) => throw No;
        public Task<ExportPresentationDialogResult> ShowExportPresentationDialogAsync(LorvinoDescriptor d) => throw No;
        public Task<LicenseExpirationDialogResult> ShowLicenseExpirationDialogAsync(UserAccount a, bool other) => throw No;
        public IPitchUpdateProgressDialogViewModel ShowUpdateDialog(UpdateProgressDialogState s, Version v = null) => throw No;
        public Task<PitchTemplateDialogResult> ShowTemplateSyncInProgressDialogInEditorAsync(LorvinoDescriptor d) => throw No;
        public Task<ShareViaLinkDialogResult> ShowShareViaLinkDialogInMainWindowAsync(LorvinoDescriptor d) => throw No;
        public ShareViaLinkDialogResult ShowShareViaLinkInEditor(LorvinoDescriptor d) => throw No;
        public Task<ShareViaLinkDialogResult> ShowShareViaLinkInEditorAsync(LorvinoDescriptor d) => throw No;
        public PitchSaveLorvinoFailedBeforeReloadResult ShowSaveLorvinoFailedBeforeReload(IEditorViewModel e) => throw No;
        public Task<DialogResult> ShowTrialExpiredDialogAsync(UserAccount a, bool fromLogin) => throw No;
        public Task<DialogResult> ShowLicenseExpiredDialogAsync(UserAccount a, bool fromLogin) => throw No;
        public PitchLinkDetailsDialogResult ShowLinkDetailsDialogInEditor(LorvinoDescriptor d, PitchRevocableLink l) => throw No;
        public Task<PitchLinkDetailsDialogResult> ShowLinkDetailsDialogAsync(LorvinoDescriptor d, PitchRevocableLink l) => throw No;
        public Task<PitchPrivacyDialogResult> ShowPitchPrivacyInMainWindowAsync(LorvinoDescriptor d) => throw No;
        public PitchPrivacyDialogResult ShowPitchPrivacyInEditor(LorvinoDescriptor d) => throw No;
        public PitchUpsellDialogResult ShowUpsellDialogInEditor(UpsellDialogType t, LorvinoDescriptor d, UpsellDialogSource s) => throw No;
        public Task<PitchUpsellDialogResult> ShowUpsellDialogInMainWindowAsync(UpsellDialogType t, UpsellDialogSource s) => throw No;
    }

    internal class SyncFakes : ILogger, IConnectionHealthChecker, IUserStoragePathProvider, ILorvinoDescriptorFactory, IChildWindowStatusMonitor,
        ILorvinoFilterProvider, ILorvinoListViewModel, IEditorClosingHandler, IDialogStackViewModel
    {
        /// <summary>
        /// A new folder name per instance, from a GUID in N format (32 hex digits, no hyphens),
        /// keeps tests from sharing files; the folder is only named here, not created.
        /// </summary>
        public string LorvinoStorageRoot { get; } = Path.Combine(Path.GetTempPath(), "lorvino-sync-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Each presentation's files sit in a subfolder of the root named after its lid value.
        /// </summary>
        public string GetLorvinoFilesRootPath(Lid lid) => Path.Combine(LorvinoStorageRoot, lid.Value);
        /// <summary>
        /// The content path is the root itself, so content and the per-lid folders share one tree
        /// that the test's Dispose removes.
        /// </summary>
        public string GetPrezisContentPath() => LorvinoStorageRoot;
        /// <summary>
        /// A fresh unique name under the root on each call, so temporary files go away with the
        /// rest of the tree.
        /// </summary>
        public TemporaryFile GetTemporaryFile() => new TemporaryFile(Path.Combine(LorvinoStorageRoot, Guid.NewGuid().ToString("N")));
        /// <summary>
        /// New local descriptors start editable and already marked as downloaded.
        /// </summary>
        public LorvinoDescriptor CreateLocal(Lid lid) => new LorvinoDescriptor(lid) { CanEdit = true, IsDownloaded = true };

        /// <summary>
        /// Log calls are discarded.
        /// </summary>
        public void Info(LogType logType, string message) { }
        public void Error(LogType logType, string message) { }
        public void Fatal(LogType logType, string message) { }
        /// <summary>
        /// Always online: IsOnline is true and StatusChanged never fires, so no connectivity change
        /// can interrupt a sync.
        /// </summary>
        public bool IsOnline => true;
        public IObservable<bool> StatusChanged => Observable.Never<bool>();
        public IObservable<WindowId> ChildWindowOpened => Observable.Never<WindowId>();
        public IObservable<WindowId> ChildWindowClosed => Observable.Never<WindowId>();
        public bool IsAnyChildWindowOpened => false;

        /// <summary>
        /// No filter is ever active or changed; list edits are ignored and inserting returns no
        /// card view model.
        /// </summary>
        public LorvinoFilter CurrentFilter => null;
        public IObservable<LorvinoFilter> FilterChanged => Observable.Never<LorvinoFilter>();
        public void ShowSyncedPrezis() { }
        public void ChangeFilter(LorvinoFilter filter, I18nString filterName) { }
        public void Search(string searchText) { }
        public I18nString GetSelectedFilterName() => null;
        public ILorvinoCardViewModel InsertLorvinoDescriptorToBeginning(LorvinoDescriptor lorvinoDescriptor) => null;
        public void RemoveLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor) { }

        /// <summary>
        /// Plain auto-property that returns whatever was assigned; nothing in this class assigns
        /// it.
        /// </summary>
        public IEditorViewModel EditorViewModel { get; set; }
        /// <summary>
        /// No wait and no pending save, so closing never waits on saving; the save and retry
        /// methods below do nothing.
        /// </summary>
        public TimeSpan TimeToWaitForSaving => TimeSpan.Zero;
        public bool SaveNeeded => false;
        public void TriggerEditorSave() { }
        public void SaveBeforeClose() { }
        public void GoBackToEditor() { }
        public void RetrySave() { }
        /// <summary>
        /// Handlers are dropped on add, so no subscriber is ever notified.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
        /// <summary>
        /// A new empty array on every read; Push and Remove leave it untouched, so the dialog stack
        /// always looks empty.
        /// </summary>
        public IReadOnlyList<object> Dialogs => new object[0];
        public bool IsAnyDialogVisible => false;
        public void Push(object dialog) { }
        public void Remove(object dialog) { }
        public bool IsDialogVisible<TDialog>() => false;
        public void CloseIfTopMostDialog<TDialog>() { }
    }
}
