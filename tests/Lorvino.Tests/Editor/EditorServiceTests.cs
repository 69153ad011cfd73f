/*
 * Runs the editor's service calls end to end: each test posts JSON to the service host through the
 * resource handler the container builds from the program's editor registrations, with a local
 * backend server, a logged-in user and temporary storage behind it. The constructor starts the
 * server, creates a user, logs in and copies the session and CSRF tokens into the request
 * factory's token store before registering the remaining services; Dispose stops the server and
 * deletes the folder. EditorWindow plays the page's side and checks that the handler claims each
 * request and answers 200. Other tests drive the menu bars, the editor view model and the
 * new-presentation creator with small recording classes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.IO;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;
using JalleRio.Windows.Common.Core.Interfaces;
using JalleRio.Windows.Common.Factory;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Platform;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Core.Utils.Sync;
using JalleRio.Windows.Desktop.Utils.CEF.Factories;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using JalleRio.Windows.Services.Fluent;
using JalleRio.Windows.Services.Services;
using Lorvino.Backend;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.Lorvino;
using Lorvino.Pitch.Interfaces.Menu;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Menu;
using Lorvino.Pitch.Models.Enums;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using Lorvino.Pitch.Utils;
using Lorvino.Pitch.Utils.Cef;
using Lorvino.Pitch.Utils.Cef.Generated;
using Lorvino.Pitch.Utils.UI;
using Lorvino.Pitch.ViewModels;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.ViewModels;
using Lorvino.Pitch.Utils.App;
using Lorvino.Pitch.Utils.Cef.Interfaces;
using Lorvino.Pitch.Utils.Lorvino;
using Lorvino.Tests.Core;
using Lorvino.Tests.Presenting;
using Newtonsoft.Json.Linq;
using Xilium.CefGlue;
using Xunit;

namespace Lorvino.Tests.Editor
{
    /// <summary>
    /// The editor's calls into the program, made as the editor makes them: requests to
    /// https://js-desktop-service/&lt;Service&gt;/&lt;method&gt; through the resource handler the program
    /// wires for an editor window, against the backend stand-in.
    /// </summary>
    public class EditorServiceTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, so stored presentations and local storage files
        /// never carry over between tests.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "lorvino-editor-" + Guid.NewGuid().ToString("N"));
        private readonly BackendServer server = new BackendServer();
        private readonly SimpleContainer container = new SimpleContainer();
        private readonly ViewModelFakes fakes = new ViewModelFakes();
        /// <summary>
        /// One Online instance goes to the container and to the view model, so a test can switch
        /// connectivity off for both.
        /// </summary>
        private readonly Online online = new Online();

        public EditorServiceTests()
        {
            // The server must be running before the user is created and logged in below.
            server.Start();
            fakes.UserAccount = new UserAccount { UserId = UserId.Create("7") };
            var tokens = new ServiceTokenStore();
            // The factory was given this token store, and the session and CSRF tokens are set on
            // it after login, so requests built afterwards see the logged-in session.
            var requests = new FluentRequestFactory(tokens, server.BaseUrl.ToString());
            // The account is created through the raw API before logging in with the same
            // credentials; Wait and Result block because a constructor cannot await.
            requests.Create(HttpMethod.Post, "api/users").WithJson(new { Email = "a@x.example", Password = "pw", FirstName = "A" }).SendAsync().Wait();
            var session = new UserService(requests).LoginAsync("a@x.example", "pw", default).Result;
            tokens.SessionToken = session.SessionToken;
            tokens.CsrfToken = session.CsrfToken;

            // The program's own registrations for the editor window, then the services they use.
            typeof(PitchBootstrapperConfigurator).GetMethod("ConfigurePitchEditor", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new PitchBootstrapperConfigurator(container), null);
            container.Instance<IFluentRequestFactory>(requests);
            container.Instance<IUserStoragePathProvider>(new Paths(root));
            container.Instance<IConnectionHealthChecker>(online);
            container.Instance<IUserAuthenticator>(fakes);
            container.Instance<IPreferencesDataStorage>(fakes);
            container.Instance<IAppDependentI18n>(fakes);
            container.Instance<IProductCapabilities>(fakes);
            container.Instance<ILogger>(new FileLogger(Path.Combine(root, "log.txt")));
            container.Singleton<IFileManager, FileManager>().Singleton<IRobustFileManager, RobustFileManager>()
                .Singleton<ISerializationHelper, SerializationHelper>().Singleton<IKeyGenerator, KeyGenerator>()
                .Singleton<ICompressionLibrary, CompressionLibrary>().Singleton<IStructuredLogging, StructuredLogging>()
                .Singleton<IDiagnosticsLoggingHelper, DiagnosticsLoggingHelper>()
                .Singleton<ICefRequestResponseFactory, CefRequestResponseFactory>()
                .Singleton<IFontResourceLoader, FontResourceLoader>().Singleton<ILocalResourceManager, LocalResourceManager>()
                .Singleton<IThumbnailImageCache, ThumbnailImageCache>().Singleton<IHttpContentCreator, HttpContentCreator>()
                .Singleton<ILorvinoService, LorvinoService>().Singleton<ILorvinoXmlService, LorvinoXmlService>()
                .Singleton<IUserSettingsService, UserSettingsService>()
                .Singleton<ILorvinoDescriptorFactory, LorvinoDescriptorFactory>()
                .Singleton<IPitchLorvinoStore, PitchLorvinoStore>().RegisterImplementation<ILorvinoStore, IPitchLorvinoStore>()
                .Singleton<IFolderStore, FolderStore>().Singleton<ILorvinoDescriptorFilter, LorvinoDescriptorFilter>()
                .Singleton<IPitchLorvinoFilterProvider, PitchLorvinoFilterProvider>()
                .Singleton<ILorvinoDescriptorSyncManager, LorvinoDescriptorSyncManager>();
            // Setting IoC.GetInstance routes Caliburn.Micro's static lookups to this container, so
            // code that resolves services through IoC gets the same registrations.
            IoC.GetInstance = container.GetInstance;
        }

        public void Dispose()
        {
            // Tests may already have disposed the server, as the offline test does.
            server.Dispose();
            fakes.Dispose();
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public async Task TheEditorCreatesLoadsAndSavesAPresentation()
        {
            var store = container.GetInstance<IPitchLorvinoStore>();
            // The editor starts from a local descriptor with no online id; the CreateLorvino call
            // is what gives it one.
            var editor = OpenEditor(await store.CreateNewLocalLorvino());

            // The template chooser creates it online: the backend gives its id.
            var created = await editor.CallAsync("LorvinoDataClient/CreateLorvino", new { title = "Plan", description = "d", schemaVersion = "2" });
            Assert.Equal("Plan", (string) created["title"]);
            // Oid becomes valid only when the backend answered the create call; the offline test
            // checks the opposite.
            Assert.True(editor.Descriptor.Oid.IsValid());

            // Saving: the xml lands in the store and goes to the backend; the title is stored.
            var state = new { contentHash = "h1", syncInfo = "s", containsLocalChanges = false };
            // SaveLorvinoXml answers with the text 0 and SaveLorvinoTitle with true.
            Assert.Equal("0", await editor.CallTextAsync("LorvinoProvider/SaveLorvinoXml", new { lorvinoXml = "<lorvino>1</lorvino>", sessionState = state }));
            Assert.Equal("true", await editor.CallTextAsync("LorvinoProvider/SaveLorvinoTitle", new { newTitle = "Plan B" }));
            Assert.Equal("<lorvino>1</lorvino>", await store.GetLorvinoXmlContent(editor.Descriptor.Lid));
            Assert.Equal("h1", editor.Descriptor.UploadedHash);
            // A fresh store over the same folder proves the title and id were written to disk, not
            // only kept on the open descriptor.
            var reloaded = CreateStore();
            var stored = Assert.Single(await reloaded.LoadLorvinoDescriptorsAsync());
            Assert.Equal(("Plan B", editor.Descriptor.Oid), (stored.Title, stored.Oid));
            Assert.False(stored.IsRenamed);

            // Loading: metadata and xml of the stored presentation come back.
            var metadata = await editor.CallAsync("LorvinoProvider/GetMetadata");
            Assert.Equal("Plan B", (string) metadata["title"]);
            var load = await editor.CallAsync("LorvinoProvider/LoadLorvinoXml");
            Assert.Equal("<lorvino>1</lorvino>", (string) load["lorvinoXml"]);
            // The session state sent with the save comes back under locallyStoredSessionState.
            Assert.Equal("h1", (string) load["locallyStoredSessionState"]["contentHash"]);
        }

        [Fact]
        public async Task CreatingWhileTheBackendIsUnreachableKeepsThePresentationLocal()
        {
            var editor = OpenEditor(await container.GetInstance<IPitchLorvinoStore>().CreateNewLocalLorvino());
            // Stopping the server and marking the checker offline makes both the connectivity
            // check and any backend request fail.
            server.Dispose();
            online.IsOnline = false;

            var created = await editor.CallAsync("LorvinoDataClient/CreateLorvino", new { title = "Offline", description = "", schemaVersion = "2" });
            Assert.Equal("Offline", (string) created["title"]);
            // The create call still returns the title, but no online id is assigned and the
            // presentation is stored locally under that title.
            Assert.False(editor.Descriptor.Oid.IsValid());
            Assert.Equal("Offline", Assert.Single(await CreateStore().LoadLorvinoDescriptorsAsync()).Title);
        }

        [Fact]
        public async Task UnknownCallsGetAnEmptyAnswerAndStoredValuesSurviveAReload()
        {
            var editor = OpenEditor(await container.GetInstance<IPitchLorvinoStore>().CreateNewLocalLorvino());

            // An unknown service, an unknown method or missing parameters: empty answers, no crash.
            Assert.Equal("{}", await editor.CallTextAsync("NoSuchService/Run", new { }));
            Assert.Equal("", await editor.CallTextAsync("LorvinoProvider/NoSuchMethod", new { }));
            Assert.Equal("", await editor.CallTextAsync("LorvinoProvider/SaveLorvinoTitle", new { other = 1 }));

            // The editor's local storage is kept in a file: it is gone while signed out and back
            // after signing in again (GET with the parameters in the query, as the editor sends it).
            Assert.Equal("dark", await editor.GetTextAsync("ClientKeyValueStore/SetValueInStore/?key=theme&value=dark"));
            // Logout and login go out as two events on the fakes' authentication subject, with
            // nothing awaited between them.
            fakes.Authentication.OnNext(new AuthenticationResult(AuthenticationEvent.UserLoggedOut, false));
            fakes.Authentication.OnNext(new AuthenticationResult(AuthenticationEvent.UserAuthenticated, false));
            Assert.Equal("dark", await editor.GetTextAsync("ClientKeyValueStore/GetValueFromStore/?key=theme"));
            Assert.True(File.Exists(Path.Combine(root, "localstorage.json")));

            // A downloaded font is served from the fonts folder.
            File.WriteAllText(Path.Combine(container.GetInstance<ILocalResourceManager>().GetFontsFolderPath(), "a.woff"), "font");
            Assert.Equal("font", await editor.GetTextAsync("https://cdn-a.lorvino.com/assets/common/fonts/a.woff", ""));
        }

        [Fact]
        public async Task MenuClicksAndTheEditorsNewCallReachTheirActions()
        {
            // Creator counts CreateNewLorvinoAsync calls, and registering it means anything
            // resolved from the container afterwards gets this instance.
            var creator = new Creator();
            container.Instance<INewLorvinoCreator>(creator);
            var descriptor = await container.GetInstance<IPitchLorvinoStore>().CreateNewLocalLorvino();
            var logging = container.GetInstance<IStructuredLogging>();
            // The fakes, online and Menus objects each fill several constructor parameters; the
            // descriptor is set through the initializer.
            var vm = new PitchEditorViewModel(fakes, new PitchEditorClosingHandler(logging, null, null, null, fakes, online), null, null,
                online, new PitchDropDownMenuParser(new SerializationHelper(), fakes), new Menus(), creator, new Menus(), fakes, null,
                fakes, null, new DialogStackViewModel(), null, logging, null, fakes, fakes) { LorvinoDescriptor = descriptor };
            var calls = new List<string>();
            // The code text of every JavaScript call the view model emits is recorded, so the test
            // can later check that an editor item's click went back to the page.
            vm.Subscribe(Observer.Create<JavascriptCall>(call => calls.Add(call.Code)));

            // Loading points the browser at the editor page, which the window's loader answers.
            vm.EditorDisplayState = vm.LorvinoLoadingDisplayState;
            Assert.Equal($"https://lorvino.com/p/{descriptor.Lid.Value}/edit/", vm.BrowserUrl);
            Assert.True(container.GetInstance<IJsLorvinoLoader>().IsProcessingRequest(new CefRequest { Url = vm.BrowserUrl }));

            // The editor sends its menus; the program adds its New item to File. A click on it runs
            // natively, a click on an editor item goes back to the editor.
            var editor = OpenEditor(descriptor, vm);
            // Anonymous objects give the menu JSON the shape the page sends: a File menu with the
            // fileMenu id and two items whose shortcut characters are s and 1.
            var menus = new[] { new { text = "File", desktopMenuBarId = "fileMenu", items = new[]
            {
                new { id = "save", text = "Save", shortcutChar = "s" }, new { id = "heading1", text = "Heading 1", shortcutChar = "1" }
            } } };
            // The menu update answers with an empty body.
            Assert.Equal("", await editor.CallTextAsync("ExternalDropDownMenuUpdater/UpdateExternalDropDownMenus", new { menus }));
            var file = vm.TopMenu.Menus.OfType<EditorDropDownMenu>().Single(menu => menu.Text == "File");
            // The program's New item comes first, ahead of the page's save and heading1.
            Assert.Equal(new[] { "additional_new_lorvino", "save", "heading1" }, file.Items.Select(item => item.Id).Where(id => id != null));
            // Skip(1) drops the New item; shortcut characters s and 1 become Key.S and Key.D1.
            Assert.Equal(new Key?[] { Key.S, Key.D1 }, file.Items.Skip(1).Where(item => item.Id != null).Select(item => item.ShortcutKey));
            // Executing every item that has an id runs New once natively and sends save and
            // heading1 back to the page; the assertions check the New count and the save call.
            foreach (var item in file.Items.Where(item => item.Id != null))
            {
                item.Command.Execute(null);
            }

            Assert.Equal(1, creator.Created);
            Assert.Contains(calls, code => code.Contains("handleDropDownMenuClick") && code.Contains("save"));

            // The editor's own New call reaches the same creator.
            await editor.CallTextAsync("NewLorvinoLauncher/LaunchNewLorvino", new { });
            Assert.Equal(2, creator.Created);
        }

        [Fact]
        public void TheEditorMenuBarMergesItsFileMenuWithTheEditorsInPositionOrder()
        {
            // Fake answers the New item's property getters by name: id new_lorvino and position
            // -1, which puts it ahead of the editor's items.
            var newItem = new Fake<IPitchNewLorvinoEditorMenuItem>().On("get_Id", _ => "new_lorvino").On("get_Position", _ => -1d).Object;
            var bar = new PitchEditorMenuBar(new PitchEditorFileMenu(newItem, fakes), fakes, fakes);
            // The editor's File menu has the same desktopMenuBarId as the program's file menu, so
            // the two merge; the Edit menu comes with no items.
            bar.UpdateGeneratedItems(new[]
            {
                new DropDownMenu { desktopMenuBarId = "fileMenu", text = "File", items = new[] { new DropDownItem { id = "save" }, new DropDownItem { id = "print" } } },
                new DropDownMenu { desktopMenuBarId = "editMenu", text = "Edit", items = new DropDownItem[0] }
            });

            // One File menu: at the same position the editor's own menu is taken first, so its text is kept.
            Assert.Equal(new[] { ("fileMenu", "File"), ("editMenu", "Edit") }, bar.Menus.Select(menu => (menu.Id, menu.Header)));
            Assert.Equal(new[] { "new_lorvino", "save", "print" }, bar.Menus[0].MenuItems.Select(item => item.Id));
            // Outside the editor, the shell bar holds only the program's file menu, whose header
            // is the key FileMenu because the fakes translate every key to itself.
            var shellFile = new PitchShellMenuBar(new PitchFileMenu(newItem, fakes)).Menus.Single();
            Assert.Equal(("fileMenu", "FileMenu"), (shellFile.Id, shellFile.Header));
        }

        [Fact]
        public async Task OneNewPresentationAtATimeUntilTheEditorHasCreatedIt()
        {
            // Shell records listing, opening and chooser activation, and it is registered so the
            // sync count display resolves to it too.
            var shell = new Shell();
            container.Instance<ISyncedLorvinoCountDisplayer>(shell);
            // The same Shell instance fills several of the creator's parameters, so its counters
            // see each step of creation.
            var creator = new PitchLorvinoCreator(container.GetInstance<ILorvinoStore>(), container.GetInstance<IPitchLorvinoFilterProvider>(),
                shell, shell, fakes, container.GetInstance<IStructuredLogging>(), null, new SingleExecutor(), null, shell,
                new LorvinoCreationFinishedStream());

            // A second New while the first editor still shows the template chooser brings that editor forward.
            await creator.CreateNewLorvinoAsync();
            await creator.CreateNewLorvinoAsync();
            var created = Assert.Single(shell.Listed);
            Assert.True(created.IsTemplateChooserVisible);
            Assert.Equal((1, 1), (shell.Opened, shell.ChooserActivations));

            // Once the editor has created and saved it, New starts another one.
            var editor = OpenEditor(created);
            await editor.CallAsync("LorvinoDataClient/CreateLorvino", new { title = "T", description = "", schemaVersion = "2" });
            var state = new { contentHash = "h", syncInfo = "", containsLocalChanges = false };
            Assert.Equal("0", await editor.CallTextAsync("LorvinoProvider/SaveLorvinoXml", new { lorvinoXml = "<x/>", sessionState = state }));
            Assert.False(created.IsTemplateChooserVisible);
            await creator.CreateNewLorvinoAsync();
            Assert.Equal((2, 2), (shell.Listed.Count, shell.Opened));
        }

        /// <summary>
        /// A store built directly rather than taken from the container reads the same folder from
        /// disk, so tests can check what was persisted.
        /// </summary>
        private PitchLorvinoStore CreateStore()
        {
            var paths = container.GetInstance<IUserStoragePathProvider>();
            return new PitchLorvinoStore(fakes, new FileManager(), new SerializationHelper(), null, null, paths, null,
                container.GetInstance<IStructuredLogging>(), new KeyGenerator(), new RobustFileManager(), null,
                new LorvinoDescriptorFactory(fakes));
        }

        /// <summary>
        /// The handler is resolved from the container and given the descriptor and, optionally, the
        /// view model that menu and New calls reach.
        /// </summary>
        private EditorWindow OpenEditor(LorvinoDescriptor descriptor, IPitchEditorViewModel vm = null)
        {
            var handler = container.GetInstance<IJsResourceHandler>();
            handler.SetLorvinoDescriptor(descriptor);
            handler.SetEditorViewModel(vm);
            return new EditorWindow(handler, descriptor);
        }

        /// <summary>
        /// The editor page's side of the calls.
        /// </summary>
        private class EditorWindow
        {
            private readonly IJsResourceHandler handler;

            public EditorWindow(IJsResourceHandler handler, LorvinoDescriptor descriptor)
            {
                this.handler = handler;
                Descriptor = descriptor;
            }

            public LorvinoDescriptor Descriptor { get; }

            /// <summary>
            /// The answer is parsed into a JObject; a call without arguments sends an empty object.
            /// </summary>
            public async Task<JObject> CallAsync(string path, object args = null)
            {
                return JObject.Parse(await CallTextAsync(path, args ?? new { }));
            }

            public async Task<string> CallTextAsync(string path, object args)
            {
                // Arguments travel as a UTF-8 JSON POST body in a single post-data element.
                var body = new CefPostDataElement();
                body.SetToBytes(Encoding.UTF8.GetBytes(JObject.FromObject(args).ToString()));
                var postData = new CefPostData();
                postData.Add(body);
                return await SendAsync(new CefRequest { Url = "https://js-desktop-service/" + path, Method = "POST", PostData = postData });
            }

            /// <summary>
            /// A GET carries everything in the URL; an empty service prefix lets a test send a full
            /// URL.
            /// </summary>
            public Task<string> GetTextAsync(string path, string service = "https://js-desktop-service/")
            {
                return SendAsync(new CefRequest { Url = service + path });
            }

            private async Task<string> SendAsync(CefRequest request)
            {
                // A request the handler does not claim, or one not answered with 200, fails the
                // test here.
                Assert.True(handler.IsFilteringRequest(request));
                // Serving goes through a clone of the handler cast to CefResourceHandler; only the
                // response and the body are used.
                var (response, body, _) = await ((CefResourceHandler) handler.Clone()).ServeAsync(request);
                Assert.Equal(200, response.Status);
                return Encoding.UTF8.GetString(body);
            }
        }

        private class Creator : INewLorvinoCreator
        {
            public int Created { get; private set; }
            /// <summary>
            /// Task.FromResult wraps the incremented count, so the call completes synchronously.
            /// </summary>
            public Task CreateNewLorvinoAsync() => Task.FromResult(++Created);
            public void LogSelectedFromMenu()
            {
            }
        }

        private class Menus : IEmbeddedResourceManager, IPitchDropDownMenuProvider
        {
            /// <summary>
            /// Menu definitions are read from the view model assembly's embedded resources, with
            /// the resource namespace prefixed to the path.
            /// </summary>
            public string ReadResourceFile(string path) => new StreamReader(typeof(PitchEditorViewModel).Assembly
                .GetManifestResourceStream("Lorvino.Pitch." + path)).ReadToEnd();
            // The Window and Help menus need the WPF window manager; here they are bare objects.
            public PitchOpenedLorvinoWindowsDropDownMenu CreateOpenLorvinoWindowsMenu(CultureInfo c = null, bool inEditor = false) =>
                (PitchOpenedLorvinoWindowsDropDownMenu) FormatterServices.GetUninitializedObject(typeof(PitchOpenedLorvinoWindowsDropDownMenu));
            /// <summary>
            /// GetUninitializedObject skips every constructor, so these menus come back with no
            /// field set.
            /// </summary>
            public PitchDropDownHelpMenu CreateHelpMenu(CultureInfo c = null) =>
                (PitchDropDownHelpMenu) FormatterServices.GetUninitializedObject(typeof(PitchDropDownHelpMenu));
        }

        /// <summary>
        /// The home list, opener and window handling around a new presentation.
        /// </summary>
        private class Shell : IPitchLorvinoOpener, ILorvinoListViewModel, IPitchViewManager, ISyncedLorvinoCountDisplayer
        {
            public event PropertyChangedEventHandler PropertyChanged;
            public List<LorvinoDescriptor> Listed { get; } = new List<LorvinoDescriptor>();
            public int Opened { get; private set; }
            public int ChooserActivations { get; private set; }
            public int SyncedLorvinoCount { get; set; }
            public int OwnedSyncedLorvinoCount { get; set; }
            public int SharedSyncedLorvinoCount { get; set; }

            public ILorvinoCardViewModel InsertLorvinoDescriptorToBeginning(LorvinoDescriptor descriptor)
            {
                Listed.Add(descriptor);
                return null;
            }

            /// <summary>
            /// Only the calls the creator test counts are recorded; the others throw
            /// NotSupportedException, so any other use fails the test.
            /// </summary>
            public void OpenNewLorvino(ILorvinoCardViewModel card) => Opened++;
            public void ActivateEditorWithTemplateChooser() => ChooserActivations++;
            public void RemoveLorvinoDescriptor(LorvinoDescriptor d) => throw new NotSupportedException();
            public void OpenLorvinoDescriptor(LorvinoDescriptor d) => throw new NotSupportedException();
            public void OpenLorvinoInPreviewMode(ILorvinoCardViewModel card) => throw new NotSupportedException();
            public void LogPresenterViewSelectedFromContextMenu(LorvinoDescriptor d) => throw new NotSupportedException();
            public void LogSelectedFromContextMenu(LorvinoDescriptor d) => throw new NotSupportedException();
            public void PresentLorvinoWithNotes(ILorvinoCardViewModel card) => throw new NotSupportedException();
            public Task StartLiveLorvinoAsync(ILorvinoCardViewModel card, UpsellDialogSource source) => throw new NotSupportedException();
            public void OpenPresenterView(IPresenterViewModel p) => throw new NotSupportedException();
            public void SwitchPresenterViewScreens(IPitchEditorViewModel e) => throw new NotSupportedException();
            public void OpenPdfExportWindow(LorvinoDescriptor d) => throw new NotSupportedException();
            public void ActivateWindowOnTaskbar(IViewAware v) => throw new NotSupportedException();
            public System.Drawing.Color ShowColorPickerDialog(WindowId w, System.Drawing.Color c) => throw new NotSupportedException();
            public void RestoreLorvinoEditorWindow(WindowId w) => throw new NotSupportedException();
            public void CloseAllNonMainWindows() => throw new NotSupportedException();
            public IEditorViewModel GetOpenedEditor(Lid lid) => throw new NotSupportedException();
            public IEditorViewModel OpenLorvinoEditor(LorvinoDescriptor d, LorvinoOpeningMode m) => throw new NotSupportedException();
            public string PromptUserFileSaveSelection(WindowId w, string f, string n) => throw new NotSupportedException();
        }

        private class Online : IConnectionHealthChecker
        {
            /// <summary>
            /// Starts online; the offline test sets it to false, and StatusChanged never emits.
            /// </summary>
            public bool IsOnline { get; set; } = true;
            public IObservable<bool> StatusChanged => Observable.Never<bool>();
        }

        private class Paths : IUserStoragePathProvider
        {
            public Paths(string root)
            {
                LorvinoStorageRoot = root;
            }

            public string LorvinoStorageRoot { get; }
            public string GetLorvinoFilesRootPath(Lid lid) => Path.Combine(LorvinoStorageRoot, lid.Value);
            public string GetPrezisContentPath() => LorvinoStorageRoot;
            /// <summary>
            /// Each temporary file gets a unique name under the test root, so deleting the folder
            /// on Dispose removes it.
            /// </summary>
            public TemporaryFile GetTemporaryFile() => new TemporaryFile(Path.Combine(LorvinoStorageRoot, Guid.NewGuid().ToString("N")));
        }
    }
}
