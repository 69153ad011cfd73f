/*
 * Runs the organisation template sync end to end against a local HTTP server, using real store,
 * updater, downloader and font classes under a fresh temp folder. Tests put template lists, XML,
 * thumbnails and fonts on the server by HTTP PUT and remove them by DELETE. They then run a manual
 * org-only sync and read the results back through a TemplateProvider over the same store. One
 * shared ThreadSafeAccess lets a test wait until the previous sync has released its right before
 * starting the next. The nested Fakes class supplies the user, the online state, authentication
 * events and the storage paths.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Reactive.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Utils.Platform;
using JalleRio.Windows.Core.Utils.Pdom;
using JalleRio.Windows.Core.Utils.Threading;
using JalleRio.Windows.Services.Fluent;
using JalleRio.Windows.Services.Services;
using Lorvino.Backend;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils;
using Lorvino.Pitch.Utils.Cef.ServiceProviders;
using Lorvino.Pitch.Utils.Font;
using Lorvino.Pitch.Utils.Lorvino;
using Lorvino.Pitch.Utils.TemplateUpdate;
using Lorvino.Tests.Core;
using Xunit;

namespace Lorvino.Tests.Templates
{
    /// <summary>
    /// The organisation's template sync against the backend stand-in, as the template dialog starts
    /// it.
    /// </summary>
    public class TemplateSyncTests : IDisposable
    {
        /// <summary>
        /// One object passed to the updater in several roles; tests also push authentication events
        /// through it.
        /// </summary>
        private readonly Fakes fakes = new Fakes();
        /// <summary>
        /// Serves whatever the tests put on it by path; its BaseUrl is the root of every request
        /// URL.
        /// </summary>
        private readonly BackendServer server = new BackendServer();
        private readonly HttpClient http = new HttpClient();
        private readonly PitchTemplateStore store;
        private readonly PitchTemplateUpdater updater;
        private readonly PitchCachedResourceLocator cache;
        /// <summary>
        /// Given to the updater and also probed by WhenTheSyncHasLetGo, so both see the same right.
        /// </summary>
        private readonly ThreadSafeAccess access = new ThreadSafeAccess();

        /// <summary>
        /// Builds the real sync chain on top of the server URL, and writes a cached empty template
        /// list before any test runs.
        /// </summary>
        public TemplateSyncTests()
        {
            var root = fakes.LorvinoStorageRoot;
            // Must run before BaseUrl is read in the request factory below.
            server.Start();
            fakes.UserAccount = new UserAccount { UserId = UserId.Create("u1") };
            var requests = new FluentRequestFactory(new ServiceTokenStore(), server.BaseUrl.ToString());
            var downloader = new BinaryDownloaderService(requests);
            var files = new FileManager();
            var diagnostics = new DiagnosticsLoggingHelper(new FileLogger(Path.Combine(root, "log.txt")));
            var cancellation = new CancellationCoordinator();
            var mediaManager = new PitchMediaManager(new MediaStore(fakes, files), new HashProvider(), downloader, fakes, new PitchUrlRewriter());
            cache = new PitchCachedResourceLocator(fakes, fakes);
            store = new PitchTemplateStore(files, new PitchInstalledResourceLocator(fakes), cache, null, null, new SerializationHelper(),
                diagnostics, new RobustFileManager());
            var fonts = new PitchFontUpdater(new SerializationHelper(), downloader, null, cancellation, new LocalResourceManager(fakes));
            updater = new PitchTemplateUpdater(store, new TemplateService(requests), cancellation, fakes, diagnostics,
                new StructuredLogging(new FileLogger(Path.Combine(root, "log.txt"))), fakes, fakes, access, cache,
                downloader, new PdomServiceProvider(mediaManager), mediaManager, files, fonts);
            // Synced before: the cached list exists, so the installed one (beside the editor) is not needed.
            Directory.CreateDirectory(Path.GetDirectoryName(cache.GetTemplatesJsonPath()));
            // An empty JSON array, so GetRawTemplates returns "[]" until a sync stores something;
            // tests compare against that value.
            File.WriteAllText(cache.GetTemplatesJsonPath(), "[]");
        }

        [Fact]
        public async Task OrganisationTemplatesAreStoredWithTheirAssetsServedToTheEditorAndKeptByTheNextSync()
        {
            // Maps the font file name to a download URL; the template XML below refers to
            // brand.woff, which is how the sync comes to fetch this font into Fonts.
            await Put("desktopassets.example/fonts/font-information/font-information-1.4.json", "{\"brand.woff\":\"https://fonts.example/brand.woff\"}");
            await Put("fonts.example/brand.woff", "font");
            await PutTemplate("plan", "<lorvino><font file=\"brand.woff\"/></lorvino>");
            await Put("templates.example/templates.json", "[" + Json("plan") + "]");

            // DefaultIfEmpty lets LastAsync finish even when the sync emits nothing, since
            // LastAsync on an empty sequence throws; a failed sync surfaces here as an exception.
            await updater.StartManualOrgOnlyTemplateSync(new CancellationTokenSource()).DefaultIfEmpty().LastAsync();

            var provider = new TemplateProvider(store);
            // The provider reads from the store the sync wrote to, so these checks cover what the
            // editor is served.
            Assert.Contains("\"Id\":\"plan\"", await provider.GetRawTemplates());
            Assert.Equal("<lorvino><font file=\"brand.woff\"/></lorvino>", await provider.LoadTemplateXml("plan.xml"));
            // PutTemplate stored the thumbnail as "thumb-" plus the id, so "plan" gives
            // "thumb-plan".
            Assert.Equal("thumb-plan", Encoding.UTF8.GetString(await provider.LoadThumbnail("plan.png")));
            Assert.Equal("font", File.ReadAllText(Path.Combine(fakes.LorvinoStorageRoot, "Fonts", "brand.woff")));

            // The next sync brings a new template and keeps the one stored before.
            await WhenTheSyncHasLetGo();
            await PutTemplate("deck", "<lorvino/>");
            await Put("templates.example/templates.json", "[" + Json("plan") + "," + Json("deck") + "]");
            await updater.StartManualOrgOnlyTemplateSync(new CancellationTokenSource()).DefaultIfEmpty().LastAsync();
            Assert.Contains("\"Id\":\"plan\"", await provider.GetRawTemplates());
            Assert.Contains("\"Id\":\"deck\"", await provider.GetRawTemplates());
        }

        [Fact]
        public async Task AMissingTemplateAssetIsReported()
        {
            await PutTemplate("plan", "<lorvino/>");
            // Removes only the thumbnail, so the template's list entry and XML are still on the
            // server.
            await http.DeleteAsync(server.BaseUrl + "templates.example/thumbnails/plan.png");
            await Put("templates.example/templates.json", "[" + Json("plan") + "]");

            // ThrowsAnyAsync accepts any exception type, so only the failure itself is checked,
            // not its kind.
            await Assert.ThrowsAnyAsync<Exception>(async () => await updater.StartManualOrgOnlyTemplateSync(new CancellationTokenSource()).DefaultIfEmpty().LastAsync());

            // Neither the list entry nor the already downloaded XML of the failed template is
            // kept.
            Assert.Equal("[]", await new TemplateProvider(store).GetRawTemplates());
            Assert.False(File.Exists(Path.Combine(cache.GetTemplatesXmlFolderPath(), "plan.xml")));
        }

        [Fact]
        public async Task ATemplateWithoutAThemeThumbnailIsStoredOrRemovedWholeAndAFailedListDownloadKeepsTheStoredList()
        {
            await PutTemplate("plan", "<lorvino/>");
            await PutTemplate("deck", "<lorvino/>");
            await http.DeleteAsync(server.BaseUrl + "templates.example/xml/deck.xml");
            // Both entries get a null ThemeThumbnail, and deck's XML was deleted above, so deck
            // fails while plan can finish.
            await Put("templates.example/templates.json", "[" + Json("plan").Replace("\"plan-theme.png\"", "null") + "," +
                Json("deck").Replace("\"deck-theme.png\"", "null") + "]");

            // The sync throws because of deck, yet plan is still stored whole, as checked below.
            await Assert.ThrowsAnyAsync<Exception>(async () => await updater.StartManualOrgOnlyTemplateSync(new CancellationTokenSource()).DefaultIfEmpty().LastAsync());

            var provider = new TemplateProvider(store);
            Assert.Contains("\"Id\":\"plan\"", await provider.GetRawTemplates());
            Assert.Equal("<lorvino/>", await provider.LoadTemplateXml("plan.xml"));
            Assert.DoesNotContain("\"Id\":\"deck\"", await provider.GetRawTemplates());
            Assert.False(File.Exists(Path.Combine(cache.GetTemplatesThumbnailsFolderPath(), "deck.png")));

            // The list cannot be downloaded: the sync fails and what was stored stays.
            await WhenTheSyncHasLetGo();
            await http.DeleteAsync(server.BaseUrl + "templates.example/templates.json");
            await Assert.ThrowsAnyAsync<Exception>(async () => await updater.StartManualOrgOnlyTemplateSync(new CancellationTokenSource()).DefaultIfEmpty().LastAsync());
            Assert.Contains("\"Id\":\"plan\"", await provider.GetRawTemplates());
        }

        [Fact]
        public async Task BackgroundSyncRunsOnlyForASignInWithAValidLicence()
        {
            await PutTemplate("plan", "<lorvino/>");
            await Put("templates.example/templates.json", "[" + Json("plan") + "]");
            var provider = new TemplateProvider(store);

            // A login with the flag false, then a logout: the test name ties neither to a valid
            // licence, so no sync may start.
            fakes.Authentication.OnNext(new AuthenticationResult(AuthenticationEvent.Login, false));
            fakes.Authentication.OnNext(new AuthenticationResult(AuthenticationEvent.UserLoggedOut, false));
            // Gives a wrongly started sync time to store something before the list is checked as
            // still empty.
            await Task.Delay(200);
            Assert.Equal("[]", await provider.GetRawTemplates());

            fakes.Authentication.OnNext(new AuthenticationResult(AuthenticationEvent.Login, true));
            // Polls for up to 100 × 20 ms = 2 s and stops early once anything is stored.
            for (var i = 0; i < 100 && await provider.GetRawTemplates() == "[]"; i++)
            {
                await Task.Delay(20);
            }

            Assert.Contains("\"Id\":\"plan\"", await provider.GetRawTemplates());
        }

        /// <summary>
        /// A next sync starts once the last has let go of its right, which happens just after the last
        /// reports its end.
        /// </summary>
        private async Task WhenTheSyncHasLetGo()
        {
            while (true)
            {
                using (var right = access.RequestStateChange())
                {
                    if (right.CanChangeState)
                    {
                        return;
                    }
                }

                await Task.Delay(10);
            }
        }

        /// <summary>
        /// For example, Json("plan") gives Id and TemplateId "plan", Xml "plan.xml", Thumbnail
        /// "plan.png" and ThemeThumbnail "plan-theme.png"; the doubled braces are literal braces in
        /// the interpolated string.
        /// </summary>
        private static string Json(string id) =>
            $"{{\"Id\":\"{id}\",\"OrgId\":\"org\",\"TemplateId\":\"{id}\",\"Version\":1,\"Xml\":\"{id}.xml\",\"Thumbnail\":\"{id}.png\",\"ThemeThumbnail\":\"{id}-theme.png\"}}";

        /// <summary>
        /// Puts the four files a template entry refers to; the folder names here must match the
        /// paths the sync requests, as the deletes in the tests show.
        /// </summary>
        private async Task PutTemplate(string id, string xml)
        {
            await Put($"templates.example/xml/{id}.xml", xml);
            await Put($"templates.example/preview-xml/{id}.xml", xml);
            await Put($"templates.example/thumbnails/{id}.png", "thumb-" + id);
            await Put($"templates.example/theme-thumbnails/{id}-theme.png", "theme-" + id);
        }

        private async Task Put(string path, string content)
        {
            (await http.PutAsync(server.BaseUrl + path, new StringContent(content))).EnsureSuccessStatusCode();
        }

        /// <summary>
        /// The updater is disposed first, then the client and server, and the temp root last.
        /// </summary>
        public void Dispose()
        {
            updater.Dispose();
            http.Dispose();
            server.Dispose();
            fakes.Dispose();
            try
            {
                Directory.Delete(fakes.LorvinoStorageRoot, true);
            }
            catch (IOException)
            {
                // A download the failed sync left running may still be writing into the temp folder.
            }
        }

        /// <summary>
        /// Implements the authenticator, health checker and path provider in one object, so the
        /// updater gets them all through the same instance.
        /// </summary>
        private class Fakes : ViewModelFakes, IPitchUserAuthenticator, IConnectionHealthChecker, IUserStoragePathProvider
        {
            /// <summary>
            /// Throws for any call, so a sync path that refreshes auth would fail the test.
            /// </summary>
            public Task<RefreshStoredAuthAndAccountResult> RefreshStoredAuthTokenAndUserAccountAsync(CancellationToken cancellationToken) =>
                throw new NotSupportedException();

            public bool IsOnline => true;
            public IObservable<bool> StatusChanged => Observable.Never<bool>();

            /// <summary>
            /// A new GUID folder for each instance; xUnit builds one instance per test, so tests
            /// share no files.
            /// </summary>
            public string LorvinoStorageRoot { get; } = Path.Combine(Path.GetTempPath(), "lorvino-templates-" + Guid.NewGuid().ToString("N"));
            public string GetLorvinoFilesRootPath(Lid lid) => Path.Combine(LorvinoStorageRoot, lid.Value);
            public string GetPrezisContentPath() => LorvinoStorageRoot;
            /// <summary>
            /// Temporary files go under the root as well, so Dispose removes them with it.
            /// </summary>
            public TemporaryFile GetTemporaryFile() => new TemporaryFile(Path.Combine(LorvinoStorageRoot, Guid.NewGuid().ToString("N")));
        }
    }
}
