/*
 * Exercises media conversion and the editor's forwarded calls end to end against a BackendServer
 * on loopback. Each test instance starts the server, creates and signs in a user through a
 * FluentRequestFactory, and writes the session and CSRF tokens it gets back into the
 * ServiceTokenStore that factory was built with. A MediaUploadProvider is then assembled over the
 * same factory and driven the way the editor drives it: start an upload or conversion, then poll
 * its status until it reaches a final phase or an error. Dispose stops the server and deletes the
 * storage folder the tests wrote into.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Logging;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Core.Utils.Platform;
using JalleRio.Windows.Services.Fluent;
using JalleRio.Windows.Services.Services;
using Lorvino.Backend;
using Lorvino.Pitch.Utils;
using Lorvino.Pitch.Utils.Cef.Generated;
using Lorvino.Pitch.Utils.Cef.ServiceProviders;
using Lorvino.Pitch.Utils.IO;
using Lorvino.Pitch.Utils.Lorvino;
using Lorvino.Tests.Sync;
using Xunit;

namespace Lorvino.Tests.Backend
{
    /// <summary>
    /// The service groups no other test reaches: media conversion and the editor's forwarded calls, through the
    /// editor's service providers against the backend stand-in on a free loopback port, signed in.
    /// </summary>
    public class BackendClientTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one test class instance per test, so each test gets its own server.
        /// </summary>
        private readonly BackendServer server = new BackendServer();
        /// <summary>
        /// Supplies LorvinoStorageRoot, the folder the tests write into and Dispose deletes, and is
        /// passed to several of the provider's collaborators.
        /// </summary>
        private readonly SyncFakes fakes = new SyncFakes();
        private readonly FluentRequestFactory requests;

        public BackendClientTests()
        {
            // Started before BaseUrl is read on the next lines, because the request factory is
            // built against that address.
            server.Start();
            var tokens = new ServiceTokenStore();
            requests = new FluentRequestFactory(tokens, server.BaseUrl.ToString());
            // Creates the account first; Wait and Result block here because a constructor cannot
            // await.
            requests.Create(HttpMethod.Post, "api/users").WithJson(new { Email = "a@x.example", Password = "pw" }).SendAsync().Wait();
            // Signs in with the same credentials, and the returned tokens go into the store the
            // factory was given.
            var session = new UserService(requests).LoginAsync("a@x.example", "pw", default).Result;
            (tokens.SessionToken, tokens.CsrfToken) = (session.SessionToken, session.CsrfToken);
        }

        public void Dispose()
        {
            server.Dispose();
            // Guarded because a test that never creates the folder leaves nothing to delete; the
            // true argument deletes it recursively.
            if (Directory.Exists(fakes.LorvinoStorageRoot))
            {
                Directory.Delete(fakes.LorvinoStorageRoot, true);
            }
        }

        /// <summary>
        /// Uses the same request factory as the login, so the provider's calls reach this server;
        /// nulls fill the collaborators these tests do not use, and LorvinoDescriptor binds uploads
        /// to l1, whose media library the first test reads back.
        /// </summary>
        private MediaUploadProvider CreateMediaUploadProvider(MediaStore mediaStore, PitchMediaManager media) =>
            new MediaUploadProvider(mediaStore, media, new FileManager(), new MediaUploaderService(requests), new MediaUploadUtility(),
                new ConversionService(requests), new DiagnosticsLoggingHelper(fakes), new PitchMediaUploadProgressStore(), null, fakes, null,
                new SerializationHelper(), new PdfToSwfMediaHelper(media), null, new StructuredLogging(fakes), fakes) { LorvinoDescriptor = new LorvinoDescriptor(Lid.Create("l1")) };

        [Fact]
        public async Task AnInsertedPdfIsUploadedConvertedAndItsResultDownloaded()
        {
            var mediaStore = new MediaStore(fakes, new FileManager());
            var media = new PitchMediaManager(mediaStore, new HashProvider(), new BinaryDownloaderService(requests), fakes, new PitchUrlRewriter());
            var provider = CreateMediaUploadProvider(mediaStore, media);
            Directory.CreateDirectory(fakes.LorvinoStorageRoot);
            var pdf = Path.Combine(fakes.LorvinoStorageRoot, "deck.pdf");
            // Four bytes are enough, because the content is only compared byte for byte with the
            // downloaded result.
            File.WriteAllBytes(pdf, new byte[] { 37, 80, 68, 70 });

            // The returned token identifies this upload in every later status poll.
            var token = await provider.UploadMediaFromPath(ConversionRequirement.CONVERSION_RESULT_REQUIRED, pdf);
            MediaUploadStatusResult status = null;
            // At most 200 polls 20 ms apart, about four seconds; status starts as null, so the
            // null-conditional keeps the first check true.
            for (var i = 0; i < 200 && status?.State?.phase != MediaUploadPhase.CONVERSION_DONE; i++)
            {
                await Task.Delay(20); // the editor polls the status
                status = await provider.GetUploadStatus(token.Token);
                // Fails at once with the error code if the upload turns invalid instead of
                // finishing.
                Assert.True(status.IsValid, status.Error.ToString());
            }

            var converted = (string)status.State.conversionResult[0]["media_url"]; // the stand-in converts to its source
            Assert.Equal(status.State.uploadResult.media_url, converted);
            // The downloaded file is looked up in l1's media library under the file name the media
            // manager derives from the converted URL, and it must equal the PDF written above.
            Assert.Equal(File.ReadAllBytes(pdf), File.ReadAllBytes(Path.Combine(mediaStore.GetMediaLibraryPath(Lid.Create("l1")), media.CreateMediaEntity(converted).FileName)));
            // Once the upload has completed, its status is no longer reported and comes back null.
            Assert.Null(await provider.GetUploadStatus(token.Token));
        }

        [Fact]
        public async Task AConversionThatFailsIsReportedToTheEditorsPollAndAPowerPointInUpperCaseGetsItsSlides()
        {
            var mediaStore = new MediaStore(fakes, new FileManager());
            var media = new PitchMediaManager(mediaStore, new HashProvider(), new BinaryDownloaderService(requests), fakes, new PitchUrlRewriter());
            var provider = CreateMediaUploadProvider(mediaStore, media);
            var missing = server.BaseUrl + "files/missing.pdf";

            // Media inserted from an address whose file is gone: the converted result cannot be downloaded.
            var token = await provider.UploadFromUrl(missing);
            MediaUploadStatusResult status = null;
            // Polls while the status is valid or not yet fetched, up to 200 times; the loop stops
            // at the first invalid status, whose error is checked next.
            for (var i = 0; i < 200 && (status?.IsValid ?? true); i++)
            {
                await Task.Delay(20); // the editor polls the status
                status = await provider.GetUploadStatus(token.Token);
            }

            Assert.Equal(MediaError.CONVERSION_JOB_FAILED, status.Error);

            // An upload the backend refuses to finalize for conversion.
            token = await provider.UploadFromUrl(missing);
            // The failure shows up in the next poll's status, not as an exception from
            // ConvertMedia.
            await provider.ConvertMedia(token, missing, new EditorMediaUploadFile("refused"));
            Assert.Equal(MediaError.TOKEN_RESPONSE_FAILURE, (await provider.GetUploadStatus(token.Token)).Error);

            // A presentation named in upper case is converted to one slide per page of its PDF.
            var deck = new MediaUploadToken { Extension = ".PPTX" };
            // Runs the conversion steps by hand in this order: a start token, then
            // StartConversion, whose progress token CheckConversion needs, then
            // FinishDefaultConversion on the check's result.
            deck.ConversionProgressToken = await provider.StartConversion(deck, server.BaseUrl + "files/deck.pdf", await provider.GetStartConversionToken(deck));
            var entities = await provider.FinishDefaultConversion(deck, await provider.CheckConversion(deck));
            // Only one slide is asserted: the one named after the PDF and its first page.
            Assert.Contains(entities, entity => entity.Url.EndsWith("deck_pdf_page_1.swf"));
        }

        [Fact]
        public async Task TheEditorsForwardedCallsAndRemoteAssetsReachTheStandIn()
        {
            var proxy = new ProxyProvider(new ForwardService(requests)); // the editor's calls to lorvino.example
            var stored = await proxy.ProxyJsonWithAuth("PUT", "/api/v1/prefs", "{\"grid\":true}");
            // The value sent by PUT comes back from a later GET with status 200, so it was kept
            // between calls.
            Assert.Equal((200, "{\"grid\":true}"), ((await proxy.ProxyWithAuth("GET", "/api/v1/prefs")).statusCode, stored.data));
            // An unknown path comes back as a 404 status code rather than an exception.
            Assert.Equal(404, (await proxy.ProxyWithAuth("GET", "/x")).statusCode);

            // Stores the asset first through the same factory, so the load below has something to
            // return.
            await requests.Create(HttpMethod.Put, "https://assets.example/a.json").WithJson(new { A = 1 }).SendAsync();
            // A protocol-relative address, which the loader resolves to the asset stored above.
            var asset = await new AssetLoaderProvider(null, new ForwardService(requests)).LoadRemoteResource("//assets.example/a.json");
            Assert.Equal("{\"A\":1}", Encoding.UTF8.GetString(asset.Response));
        }
    }
}
