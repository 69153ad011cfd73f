/*
 * Drives EditorClosingHandler through an EditorViewModel subclass whose TryClose counts successful
 * closes. It checks that closing with unsaved changes triggers one save, waits for the
 * presentation to become clean and gives up after the handler's wait time. One Fakes object stands
 * in for the scheduler, health checker, dialog stack and logger; UI work runs inline, while timers
 * run on a TestScheduler that only the test advances. Each Open builds a fresh handler and editor,
 * but the shared TestScheduler's virtual clock keeps moving across the scenarios.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Logging;
using Microsoft.Reactive.Testing;
using Xunit;

namespace Lorvino.Tests.Core
{
    public class EditorClosingHandlerTests
    {
        [Fact]
        public void ClosingWaitsForTheSaveAndGoesBackToTheEditorWhenItDoesNotFinish()
        {
            var fakes = new Fakes();

            // Nothing unsaved: closes at once, without a save.
            var (editor, handler, state) = Open(fakes);
            editor.TryClose();
            Assert.Equal((1, 0), (editor.Closed, handler.SavesTriggered));

            // Unsaved: the save is triggered and the window closes once the presentation is clean.
            (editor, handler, state) = Open(fakes);
            state.XmlSaveNeeded = true;
            editor.TryClose();
            // 10 seconds is less than the 15-second wait, so the editor is still waiting and has
            // not closed.
            fakes.Timer.AdvanceBy(TimeSpan.FromSeconds(10).Ticks);
            Assert.Equal((0, 1), (editor.Closed, handler.SavesTriggered));
            // Clearing the flag makes the presentation clean, and the pending close completes
            // without any more time passing.
            state.XmlSaveNeeded = false;
            Assert.Equal(1, editor.Closed);

            // The save does not finish in time: the editor stays open, shown as before closing.
            (editor, handler, state) = Open(fakes);
            editor.EditorDisplayState = EditorDisplayState.EditorLoaded;
            state.XmlSaveNeeded = true;
            editor.TryClose();
            // Mimics the editor showing its before-saving state while the close is pending.
            editor.EditorDisplayState = EditorDisplayState.LoadingEditorBeforeSaving;
            // 16 seconds goes past the 15-second wait, so the close is abandoned and the display
            // state goes back to what it was when closing began.
            fakes.Timer.AdvanceBy(TimeSpan.FromSeconds(16).Ticks);
            Assert.Equal(0, editor.Closed);
            Assert.Equal(EditorDisplayState.EditorLoaded, editor.EditorDisplayState);

            // Closing again tries again.
            editor.TryClose();
            // The same handler counts a second save because the earlier wait was abandoned, not
            // finished.
            Assert.Equal(2, handler.SavesTriggered);
        }

        /// <summary>
        /// Returns the descriptor's LorvinoState so a test can flip XmlSaveNeeded, which the
        /// handler's SaveNeeded reads through SaveNeeded.
        /// </summary>
        private static (Editor, Handler, LorvinoState) Open(Fakes fakes)
        {
            var handler = new Handler(fakes);
            var editor = new Editor(fakes, handler) { LorvinoDescriptor = new LorvinoDescriptor(Lid.Create("l1")) };
            return (editor, handler, editor.LorvinoDescriptor.LorvinoState);
        }

        private class Handler : EditorClosingHandler
        {
            public Handler(Fakes fakes) : base(new StructuredLogging(fakes), null, fakes)
            {
            }

            public int SavesTriggered { get; private set; }
            /// <summary>
            /// The scenarios are measured against this timeout: 10 seconds stays inside it and 16
            /// seconds goes past it.
            /// </summary>
            public override TimeSpan TimeToWaitForSaving => TimeSpan.FromSeconds(15);
            public override bool SaveNeeded => LorvinoDescriptor.LorvinoState.SaveNeeded;
            /// <summary>
            /// Counts saves instead of performing them; the test finishes a save itself by clearing
            /// XmlSaveNeeded.
            /// </summary>
            public override void TriggerEditorSave() => SavesTriggered++;
        }

        private class Editor : EditorViewModel
        {
            public Editor(Fakes fakes, Handler handler) : base(null, handler, null, null, fakes, null, fakes, fakes)
            {
            }

            public int Closed { get; private set; }
            public override EditorDisplayState LorvinoLoadingDisplayState => EditorDisplayState.Unknown;
            public override bool IsStartedInPresentMode => false;

            /// <summary>
            /// Stands in for the window: it closes when CanClose agrees.
            /// </summary>
            public override void TryClose() => CanClose(canClose => Closed += canClose ? 1 : 0);
        }

        /// <summary>
        /// IsOnline is fixed at true and StatusChanged never fires, the dialog stack is empty and
        /// log calls are dropped; StartTimeMeasure throws, so any path that measured time would
        /// fail these tests.
        /// </summary>
        private class Fakes : ISchedulerHelper, IConnectionHealthChecker, IDialogStackViewModel, ILogger
        {
            public TestScheduler Timer { get; } = new TestScheduler();
            /// <summary>
            /// The immediate scheduler runs UI work inline, so state changes are visible before the
            /// next assertion.
            /// </summary>
            public IScheduler UIScheduler => ImmediateScheduler.Instance;
            public IScheduler TimerScheduler => Timer;
            public TimeSpan TemporaryMessagesVisibleTime => TimeSpan.Zero;
            public TimeSpan MinimumLoadingTime => TimeSpan.Zero;
            public void ScheduleTaskToRun(Action action) => action();
            public void ScheduleTaskToRun(Func<Task> taskFactory) => taskFactory();
            public ITimeMeasure StartTimeMeasure() => throw new NotSupportedException();
            public bool IsOnline => true;
            public IObservable<bool> StatusChanged => Observable.Never<bool>();
            public event PropertyChangedEventHandler PropertyChanged;
            public IReadOnlyList<object> Dialogs => new object[0];
            public bool IsAnyDialogVisible => false;
            public void Push(object dialog) { }
            public void Remove(object dialog) { }
            public bool IsDialogVisible<TDialog>() => false;
            public void CloseIfTopMostDialog<TDialog>() { }
            public void Info(LogType logType, string message) { }
            public void Error(LogType logType, string message) { }
            public void Fatal(LogType logType, string message) { }
        }
    }
}
