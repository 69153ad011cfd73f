/*
 * Runs the card menu's commands end to end. The constructor starts a local backend server,
 * registers and logs in a user, and points the container's request factory and token store at that
 * session. Editor opening, view management, Explorer navigation and sync are replaced with fakes
 * that record calls, and dialogs go through a displayer subclass that notes each one and runs a
 * scripted answer. Each test builds a presentation titled Plan and its card, fires commands, then
 * polls until the asynchronous effects appear. Dispose stops the server and deletes the user's
 * content folder and any export output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Services.Fluent;
using JalleRio.Windows.Services.Services;
using Lorvino.Backend;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.Models.Enums;
using Lorvino.Pitch.Utils;
using Lorvino.Pitch.ViewModels;
using Lorvino.Pitch.ViewModels.Dialogs;
using Lorvino.Tests.Pitch;
using Lorvino.Tests.Presenting;
using Xunit;

namespace Lorvino.Tests.Home
{
    /// <summary>
    /// A home card's menu as the card view calls it, in the program's container (less WPF) against
    /// the backend stand-in; the user's answers stand in for the WPF editor, dialogs and file prompt.
    /// </summary>
    public class CardMenuTests : IDisposable
    {
        private readonly BackendServer server = new BackendServer();
        private readonly ContainerTests.CheckingContainer container = ContainerTests.BuildContainer();
        /// <summary>
        /// The fake editor state machine adds each mode the card asks it to open.
        /// </summary>
        private readonly List<LorvinoOpeningMode> openedModes = new List<LorvinoOpeningMode>();
        private readonly Fake<IPitchViewManager> views = new Fake<IPitchViewManager>();
        private readonly Fake<IUriNavigator> explorer = new Fake<IUriNavigator>();
        /// <summary>
        /// Nothing here creates this folder; Dispose deletes it only if an export left it behind.
        /// </summary>
        private readonly string exportFolder = Path.Combine(Path.GetTempPath(), "lorvino-card-" + Guid.NewGuid().ToString("N"));
        private readonly IPreferencesDataStorage preferences;
        private readonly ILorvinoStore store;
        private readonly UserDialogs dialogs;

        public CardMenuTests()
        {
            server.Start();
            // The factory shares the container's token store, which receives the session tokens
            // below, and sends to the test server's base URL.
            var requests = new FluentRequestFactory(container.GetInstance<IServiceTokenStore>(), server.BaseUrl.ToString());
            // Registers the user on the test server and blocks until done, since a constructor
            // can't await.
            requests.Create(HttpMethod.Post, "api/users").WithJson(new { Email = "card@x.example", Password = "pw", FirstName = "C" })
                .SendAsync().Wait();
            var session = new UserService(requests).LoginAsync("card@x.example", "pw", default).Result;
            // Both tokens go into the container's store before any service resolved from the
            // container sends a request.
            container.GetInstance<IServiceTokenStore>().SessionToken = session.SessionToken;
            container.GetInstance<IServiceTokenStore>().CsrfToken = session.CsrfToken;
            var account = new UserService(requests).GetUserAccountAsync(default).Result;
            account.UserId = UserId.Create("card-" + Guid.NewGuid().ToString("N")); // a storage folder of its own

            // The mode is the second argument of OpenLorvinoAsync; the call completes at once
            // without opening anything.
            var editors = new Fake<IEditorStateMachine>().On(nameof(IEditorStateMachine.OpenLorvinoAsync), args =>
            {
                openedModes.Add((LorvinoOpeningMode)args[1]);
                return Task.CompletedTask;
            });
            // The third argument, the default file name, is joined onto the export folder, so
            // exported files land there under the names the program chose.
            views.On(nameof(IViewManager.PromptUserFileSaveSelection), args => Path.Combine(exportFolder, (string)args[2]));
            container.Replace<IFluentRequestFactory>(requests);
            container.Replace(editors.Object);
            container.Replace(views.Object);
            container.Replace(explorer.Object);
            container.Replace(new Fake<ISyncManager>().Object);
            // The default displayer registration is removed first so that the recording subclass,
            // registered as a singleton, takes its place.
            container.UnregisterHandler<IPitchDialogDisplayer>(null);
            container.Singleton<IPitchDialogDisplayer, UserDialogs>();
            // Routes the static IoC lookup to this container, so code that resolves through it
            // gets the same fakes.
            IoC.GetInstance = container.GetInstance;
            dialogs = (UserDialogs)container.GetInstance<IPitchDialogDisplayer>();
            preferences = container.GetInstance<IPreferencesDataStorage>();
            preferences.UpdateUserAccount(account);
            store = container.GetInstance<ILorvinoStore>();
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(container.GetInstance<IUserStoragePathProvider>().GetPrezisContentPath(), true);
            preferences.UpdateUserAccount(null);
            // Directory.Delete throws on a missing folder, and tests without exports never create
            // this one.
            if (Directory.Exists(exportFolder))
            {
                Directory.Delete(exportFolder, true);
            }
        }

        [Fact]
        public async Task TheCardOpensTheEditorInEachModeAndOffersTheUpsellForLive()
        {
            var card = await CreateCardAsync("<lorvino/>");

            card.OpenCommand.Execute(null);
            card.PreviewCommand.Execute(null);
            card.PresentWithNotesCommand.Execute(null);
            card.PresentLiveCommand.Execute(null);

            // Live presenting opens no editor, so only three modes are recorded, in command order.
            Assert.Equal(new[] { LorvinoOpeningMode.Edit, LorvinoOpeningMode.Preview, LorvinoOpeningMode.Presenter }, openedModes.ToArray());
            // The dialog appears asynchronously, so the test polls for it.
            await Until(() => dialogs.Shown.Count == 1);
            Assert.IsType<PitchUpsellDialogViewModel>(dialogs.Shown.Single()); // the licence is refused
        }

        [Fact]
        public async Task TheCardSharesAndSetsThePrivacyInTheirDialogs()
        {
            var card = await CreateCardAsync("<lorvino/>");

            card.ShareCommand.Execute(null);
            // Waiting for the first dialog before the second command keeps their order in Shown
            // fixed.
            await Until(() => dialogs.Shown.Count == 1);
            card.PrivacyCommand.Execute(null);
            await Until(() => dialogs.Shown.Count == 2);

            Assert.IsType<PitchShareDialogViewModel>(dialogs.Shown[0]);
            Assert.IsType<PitchPrivacyDialogViewModel>(dialogs.Shown[1]);
        }

        [Fact]
        public async Task TheCardExportsToPdfPortableAndTheDiagnosticPackage()
        {
            var card = await CreateCardAsync("<lorvino><asset kind=\"external\" url=\"https://video.example/v1\"/></lorvino>");

            card.ExportToPdfCommand.Execute(null);
            // PDF export only asks the view manager to open its window; the window itself is
            // covered by the PDF export tests.
            Assert.Contains(nameof(IPitchViewManager.OpenPdfExportWindow), views.Calls);

            // The dialog's compatibility check allows the export; an external video is not copied.
            dialogs.Answer = async dialog =>
            {
                // The answer runs while ShowModal blocks, so it waits for the compatibility check
                // to leave Loading before exporting.
                var export = (PitchExportPresentationDialogViewModel)dialog;
                await Until(() => export.ExportState == PitchExportPortableState.Export);
                export.Export();
            };
            card.ExportToPortableCommand.Execute(null);
            await Until(() => explorer.Calls.Count == 1); // the written file is shown in Explorer
            using (var zip = ZipFile.OpenRead(Path.Combine(exportFolder, "Plan (Windows).zip")))
            {
                // Sorting the names makes the check independent of the order of entries in the
                // zip.
                Assert.Equal(new[] { "Plan/data/content.xml", "Plan/portable.json" }, zip.Entries.Select(e => e.FullName).OrderBy(n => n));
            }

            // The diagnostic package is offered once Ctrl shows the hidden functions.
            card.CtrlPressedCommand.Execute(null);
            Assert.True(card.IsDisplayingHiddenFunctionalities);
            card.ExportToPbizCommand.Execute(null);
            await Until(() => explorer.Calls.Count == 2);
            // The package is named from the title plus the extension the creator adds.
            Assert.True(File.Exists(Path.Combine(exportFolder, "Plan.pbizw")));
        }

        [Fact]
        public async Task ThePortableExportDialogBlocksUnknownElementsAndWarnsWhenTheCheckFails()
        {
            var factory = container.GetInstance<IPitchViewModelFactory>();
            var unknown = (PitchExportPresentationDialogViewModel)factory.CreatePitchExportPresentationDialogViewModel(
                await CreateLorvinoAsync("<lorvino><asset kind=\"hologram\" url=\"x\"/></lorvino>"));
            var unreadable = (PitchExportPresentationDialogViewModel)factory.CreatePitchExportPresentationDialogViewModel(
                await CreateLorvinoAsync(null));

            // Both dialogs run their check in the background, so the test waits for both to leave
            // Loading before reading their states.
            await Until(() => unknown.ExportState != PitchExportPortableState.Loading && unreadable.ExportState != PitchExportPortableState.Loading);
            Assert.Equal(PitchExportPortableState.Incompatible, unknown.ExportState);
            // With no XML saved, the export stays allowed but needs a warning.
            Assert.Equal((PitchExportPortableState.Export, true), (unreadable.ExportState, unreadable.IsWarningNeeded));
        }

        [Fact]
        public async Task TheCardCopiesAndDeletesItsLorvino()
        {
            var card = await CreateCardAsync("<lorvino/>");

            card.MakeACopyCommand.Execute(null);
            // The copy is added asynchronously, which brings the store to two descriptors.
            await Until(() => store.LorvinoDescriptors.Count == 2);
            card.DeleteCommand.Execute(null);
            var folder = container.GetInstance<IUserStoragePathProvider>().GetLorvinoFilesRootPath(card.LorvinoDescriptor.Lid);
            // Deletion is judged by the presentation's files folder disappearing.
            await Until(() => !Directory.Exists(folder));
            // The one descriptor left must be the copy, not the deleted original.
            Assert.NotEqual(card.LorvinoDescriptor.Lid, store.LorvinoDescriptors.Single().Lid);
        }

        private async Task<LorvinoDescriptor> CreateLorvinoAsync(string xml)
        {
            var lorvino = await store.CreateNewLocalLorvino();
            // The title Plan names the exported files and the folders inside the zips.
            lorvino.Title = "Plan";
            Assert.True(await store.SaveLorvinoDescriptorAsync(lorvino));
            Assert.True(xml == null || await store.SaveLorvinoXmlAsync(lorvino.Lid, xml));
            return lorvino;
        }

        /// <summary>
        /// The card the home list shows for a new presentation.
        /// </summary>
        private async Task<PitchLorvinoCardViewModel> CreateCardAsync(string xml)
        {
            var lorvino = await CreateLorvinoAsync(xml);
            // Inserting into the home list returns the card's view model, which is cast to its
            // concrete type to reach the commands.
            return (PitchLorvinoCardViewModel)container.GetInstance<ILorvinoListViewModel>().InsertLorvinoDescriptorToBeginning(lorvino);
        }

        /// <summary>
        /// Polls up to 400 times at 25 ms each, about ten seconds, then asserts the condition once
        /// more so that a timeout fails on that assertion.
        /// </summary>
        private static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 400 && !condition(); i++)
            {
                await Task.Delay(25);
            }

            Assert.True(condition());
        }

        /// <summary>
        /// The program's dialog displayer; each dialog it shows is noted and gets the user's
        /// answer.
        /// </summary>
        private class UserDialogs : PitchDialogDisplayer
        {
            public UserDialogs(ITranslationManager translations, ILocalizationManager localization, IPitchViewModelFactory factory,
                IShareLoggingHelper shareLogging, IStructuredLogging logging, IFluentMessageBoxFactory boxes, IPreferencesDataStorage preferences,
                IDialogStackViewModel dialogs)
                : base(translations, localization, factory, shareLogging, logging, boxes, preferences, dialogs)
            {
            }

            public List<object> Shown { get; } = new List<object>();

            public Func<object, Task> Answer { get; set; } = dialog => Task.CompletedTask;

            /// <summary>
            /// Each modal is recorded, answered and closed without a window, so callers continue as
            /// if the user had closed it.
            /// </summary>
            protected override void ShowModal(object viewModel, WindowId parentWindowId)
            {
                Shown.Add(viewModel);
                // Task.Run moves the answer off the calling thread and Wait blocks until it ends,
                // so the answer's awaits don't need the caller's context.
                Task.Run(() => Answer(viewModel)).Wait();
                // Every dialog shown must have a public parameterless Close, which is invoked by
                // reflection because the view model is typed only as object.
                viewModel.GetType().GetMethod("Close", Type.EmptyTypes).Invoke(viewModel, null);
            }
        }
    }
}
