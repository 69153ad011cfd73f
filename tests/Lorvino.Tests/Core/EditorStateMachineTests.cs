using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Core.Utils.Sync.CreationArgs;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using Xunit;

namespace Lorvino.Tests.Core
{
    public class EditorStateMachineTests
    {
        private static readonly UserId OnboardingOwner = UserId.Create("onboarding");
        [Fact]
        public async Task EditorRunsThroughMappedStatesUntilOneSettles()
        {
            var fakes = new Fakes();
            var machine = new Machine(fakes);
            var descriptor = new LorvinoDescriptor(Lid.Create("l1")) { CanEdit = true };

            await machine.OpenLorvinoAsync(descriptor, LorvinoOpeningMode.Edit);
            var editor = Assert.Single(fakes.Opened);
            Assert.Equal("TemplateDownloadAndLorvinoCreation,Unknown", string.Join(",", editor.Shown));

            // A chain ends in the editor's loading state, which has no handler.
            editor.Shown.Clear();
            var args = machine.CreateOpenLorvinoArgs(descriptor, editor, LorvinoOpeningMode.Edit);
            Assert.Equal(EditorDisplayState.Unknown, await machine.RunAsync(args, EditorDisplayState.UploadForCopy));
            Assert.Equal("UploadForCopy,LorvinoCreation,Unknown", string.Join(",", editor.Shown));

            // A download is queued first and the editor stays on the download screen.
            Assert.Equal(EditorDisplayState.Download, await machine.RunAsync(args, EditorDisplayState.Download));
            Assert.Single(fakes.Queued);

            // An editor already open is brought forward and not run again.
            fakes.OpenedEditor = editor;
            editor.Shown.Clear();
            await machine.OpenLorvinoAsync(descriptor, LorvinoOpeningMode.NewTabInPresenterMode);
            Assert.Single(fakes.Opened);
            Assert.Empty(editor.Shown);
            Assert.Equal(LorvinoOpeningMode.NewTabInPresenterMode, Assert.Single(machine.AlreadyOpened).OpeningMode);
            Assert.Equal(editor.WindowId, Assert.Single(fakes.Restored));

            // Onboarding presentations open read-only; an outdated download differs from a missing one.
            var remote = new LorvinoDescriptor(Lid.Create("l2")) { Oid = Oid.Create("o2"), CanEdit = true, OwnerId = OnboardingOwner };
            args = machine.CreateOpenLorvinoArgs(remote, null, LorvinoOpeningMode.Edit);
            Assert.True(args.IsNotDownloaded && !args.IsOlderVersionDownloaded && !args.CanEdit && args.IsOnline);
            remote.IsDownloaded = true;
            remote.OnlineLastModifiedAt = remote.LastModifiedAt.AddDays(1);
            args = machine.CreateOpenLorvinoArgs(remote, null, LorvinoOpeningMode.Edit);
            Assert.True(args.IsOlderVersionDownloaded && !args.IsNotDownloaded);
        }

        private class Machine : EditorStateMachine
        {
            public Machine(Fakes fakes) : base(fakes, fakes, fakes, null, fakes, null)
            {
            }

            public List<OpenLorvinoArgs> AlreadyOpened { get; } = new List<OpenLorvinoArgs>();

            public override Dictionary<EditorDisplayState, Func<OpenLorvinoArgs, Task<EditorDisplayState>>> CreateMappings()
            {
                var mappings = base.CreateMappings();
                mappings[EditorDisplayState.UploadForCopy] = args => Task.FromResult(EditorDisplayState.LorvinoCreation);
                return mappings;
            }

            protected override bool IsOnboardingLorvino(LorvinoDescriptor descriptor) => descriptor.OwnerId == OnboardingOwner;

            protected override void HandleEditorAlreadyOpenedState(OpenLorvinoArgs args, IEditorViewModel editorViewModel) => AlreadyOpened.Add(args);
        }

        private class Editor : EditorViewModel
        {
            public Editor(Fakes fakes) : base(null, fakes, null, null, fakes, null, fakes, new SchedulerHelper())
            {
            }

            public List<EditorDisplayState> Shown { get; } = new List<EditorDisplayState>();
            public override EditorDisplayState LorvinoLoadingDisplayState => EditorDisplayState.Unknown;
            public override bool IsStartedInPresentMode => false;

            public override EditorDisplayState EditorDisplayState
            {
                get => base.EditorDisplayState;
                set => Shown.Add(base.EditorDisplayState = value);
            }
        }

        private class Fakes : ISyncManager, IObjectFactory<ISyncCommand, DownloadCommandCreationArgs>, IViewManager, IConnectionHealthChecker,
            IEditorClosingHandler, IDialogStackViewModel
        {
            public List<Editor> Opened { get; } = new List<Editor>();
            public List<ISyncCommand> Queued { get; } = new List<ISyncCommand>();
            public List<WindowId> Restored { get; } = new List<WindowId>();
            public IEditorViewModel OpenedEditor { get; set; }
            public bool IsOnline => true;
            public IObservable<bool> StatusChanged => System.Reactive.Linq.Observable.Never<bool>();
            public IObservable<bool> SyncStatusChanged => null;
            public void AddPriorityCommand(ISyncCommand command) => Queued.Add(command);
            public void PerformSynchronization() { }
            public ISyncCommand Create(DownloadCommandCreationArgs args) => null;
            public void RestoreLorvinoEditorWindow(WindowId windowId) => Restored.Add(windowId);
            public void CloseAllNonMainWindows() { }
            public string PromptUserFileSaveSelection(WindowId parentWindowId, string filter, string defaultFileName) => null;
            public IEditorViewModel GetOpenedEditor(Lid lid) => OpenedEditor;
            public IEditorViewModel EditorViewModel { get; set; }
            public TimeSpan TimeToWaitForSaving => TimeSpan.Zero;
            public bool SaveNeeded => false;
            public void TriggerEditorSave() { }
            public void SaveBeforeClose() { }
            public void GoBackToEditor() { }
            public void RetrySave() { }
            public event PropertyChangedEventHandler PropertyChanged;
            public IReadOnlyList<object> Dialogs => new object[0];
            public bool IsAnyDialogVisible => false;
            public void Push(object dialog) { }
            public void Remove(object dialog) { }
            public bool IsDialogVisible<TDialog>() => false;
            public void CloseIfTopMostDialog<TDialog>() { }

            public IEditorViewModel OpenLorvinoEditor(LorvinoDescriptor lorvinoDescriptor, LorvinoOpeningMode openingMode)
            {
                var editor = new Editor(this) { LorvinoDescriptor = lorvinoDescriptor, OpeningMode = openingMode };
                Opened.Add(editor);
                return editor;
            }
        }
    }
}
