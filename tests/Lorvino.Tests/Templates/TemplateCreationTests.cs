/*
 * Opens a new lorvino through the real opener and editor state machine, with fakes for the editor,
 * the template updater and the dialog displayer that record what they receive. The test then waits
 * for the template dialog to be asked for. It checks that the dialog got this lorvino's
 * descriptor, that background template sync was stopped, and that the editor was set to the
 * delayed-creation state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Models.TemplateUpdate;
using Lorvino.Pitch.Utils.Lorvino;
using Lorvino.Tests.Core;
using Lorvino.Tests.Presenting;
using Lorvino.Tests.Sync;
using Xunit;

namespace Lorvino.Tests.Templates
{
    public class TemplateCreationTests
    {
        /// <summary>
        /// Gives a fake with no handlers set, for collaborators whose calls the test does not
        /// check.
        /// </summary>
        private static T F<T>() where T : class => new Fake<T>().Object;

        [Fact]
        public void ANewLorvinoPausesTheTemplateSyncAndWaitsInTheTemplateDialogWhileOrgTemplatesAreLeft()
        {
            var lorvino = new LorvinoDescriptor(Lid.Create("new1"));
            var shown = new List<object>();
            // The machine goes on setting states on its own thread while the dialog shows.
            var editor = new Fake<IEditorViewModel>().On("set_EditorDisplayState", a => { lock (shown) shown.Add(a[0]); return null; });
            // Reporting that org templates are still left to download is the condition the test
            // name ties to the pause and the dialog.
            var templates = new Fake<IPitchTemplateUpdater>().On("get_AreOrgTemplatesLeftToDownload", _ => true);
            // Completes with the dialog call's first argument, so the test thread can wait for a
            // call made on the machine's thread.
            var dialog = new TaskCompletionSource<object>();
            var dialogs = new Fake<IPitchDialogDisplayer>().On(nameof(IPitchDialogDisplayer.ShowTemplateSyncInProgressDialogInEditorAsync), a =>
            {
                dialog.TrySetResult(a[0]);
                // The returned task never completes, so the machine stays waiting in the dialog
                // while the test checks the state it reached.
                return new TaskCompletionSource<PitchTemplateDialogResult>().Task;
            });
            var online = new Fake<IConnectionHealthChecker>().On("get_IsOnline", _ => true).Object;
            // The view manager returns the recording editor fake whenever the machine opens the
            // editor.
            var machine = new PitchEditorStateMachine(null, null, null, new Fake<IPitchViewManager>().On("OpenLorvinoEditor", _ => editor.Object).Object,
                null, online, dialogs.Object, null, null, F<IPitchOnboardingProvider>(), templates.Object, new ViewModelFakes(), F<ILorvinoCreationFinishedStream>());
            var opener = new PitchLorvinoOpener(F<ILorvinoListViewModel>(), machine, F<IFollowLoggingHelper>(), F<IHomeScreenLoggingHelper>(),
                F<IPitchPreferencesDataStorage>(), new StructuredLogging(new SyncFakes()), dialogs.Object, null, null);

            opener.OpenNewLorvino(new Fake<ILorvinoCardViewModel>().On("get_LorvinoDescriptor", _ => lorvino).Object);

            // The wait is bounded to ten seconds, so a dialog that is never requested fails the
            // test instead of hanging it.
            Assert.True(dialog.Task.Wait(TimeSpan.FromSeconds(10)));
            Assert.Same(lorvino, dialog.Task.Result);
            Assert.Contains(nameof(IPitchTemplateUpdater.StopBackgroundTemplateSync), templates.Calls);
            // Uses the same lock as the setter handler, because the machine may still be adding
            // states while the list is read.
            lock (shown)
            {
                Assert.Contains(EditorDisplayState.DelayedLorvinoCreation, shown);
            }
        }
    }
}
