using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reactive;
using System.Text;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Services.Fluent;
using JalleRio.Windows.Services.Services;
using Lorvino.Backend;
using Lorvino.Pitch.Utils.Cef.ServiceProviders;
using Xunit;

namespace Lorvino.Tests.Backend
{
    /// <summary>The service clients against the backend stand-in on a free loopback port, signed in.</summary>
    public class BackendClientTests : IDisposable
    {
        private readonly BackendServer server = new BackendServer();
        private readonly ServiceTokenStore tokens = new ServiceTokenStore();
        private readonly FluentRequestFactory requests;

        public BackendClientTests()
        {
            server.Start();
            requests = new FluentRequestFactory(tokens, server.BaseUrl.ToString());
            foreach (var email in new[] { "a@x.example", "b@x.example" })
            {
                requests.Create(HttpMethod.Post, "api/users").WithJson(new { Email = email, Password = "pw", FirstName = email.Substring(0, 1) }).SendAsync().Wait();
            }

            var session = new UserService(requests).LoginAsync("a@x.example", "pw", default).Result;
            tokens.SessionToken = session.SessionToken;
            tokens.CsrfToken = session.CsrfToken;
        }

        public void Dispose() => server.Dispose();

        [Fact]
        public async Task SignInAnswersButTheLicenceIsExpired()
        {
            var users = new UserService(requests);
            Assert.Null(await users.LoginAsync("a@x.example", "wrong", default));
            var account = await users.GetUserAccountAsync(default);
            Assert.True(account.Pitch.IsExpired && account.Core.IsExpired);
            var renewed = await users.RefreshSessionAsync(tokens.SessionToken, default);
            await users.LogoutAsync(renewed.SessionToken);
            Assert.Null(await users.RefreshSessionAsync(renewed.SessionToken, default));
        }

        [Fact]
        public async Task LorvinoXmlPreviewsAndCoedit()
        {
            var lorvino = await new LorvinoService(requests).CreateRemoteLorvinoAsync("2", DesktopPrivacyLevel.Public);
            var xml = new LorvinoXmlService(requests);
            Assert.True((await xml.UploadLorvinoXmlAsync(lorvino.Oid, new CompressionLibrary().CompressWithZlibAndConvertToBase64("<a/>"))).IsValidResult());
            Assert.Equal("<a/>", (await xml.DownloadLorvinoXmlAsync(lorvino.Oid, default)).Content);
            Assert.True(await new PreviewUploaderService(requests).UploadAsync(lorvino.Oid, Encoding.ASCII.GetBytes("data_3=AAE%3D"), default));

            var coedit = new PitchCoeditService(requests);
            var stale = await coedit.UploadLorvinoXmlAsync(lorvino.Oid, "<b/>", null);
            Assert.Equal((false, "<a/>"), (stale.IsSuccessful, stale.LorvinoXml));
            Assert.True((await coedit.UploadLorvinoXmlAsync(lorvino.Oid, "<b/>", stale.SyncInfo)).IsSuccessful);
            Assert.Equal("<b/>", (await xml.DownloadLorvinoXmlAsync(lorvino.Oid, default)).Content);

            Assert.True(await new LorvinoService(requests).DeleteRemoteLorvinoAsync(lorvino.Oid));
            Assert.False((await xml.DownloadLorvinoXmlAsync(lorvino.Oid, default)).IsValidResult());
        }

        [Fact]
        public async Task MediaUploadConversionAndDownload()
        {
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, new byte[200000]);
            var file = new EditorMediaUploadFile("1") { Path = path, Name = "deck.pptx", IsConversionNeeded = true };
            var media = new MediaUploaderService(requests);
            var token = (await media.InitializeUploadAsync(file)).Content;
            double progress = 0;
            var location = (await media.UploadAsync(file, token, default, Observer.Create<UploadProgress>(p => progress = p.ProgressValue))).Content.Location;
            Assert.Equal(100, progress);
            var finalized = (await media.FinalizeUploadAsync<MediaUploadResultWithConversionToken>(file, token)).Content;

            var conversion = new ConversionService(requests);
            var started = await conversion.StartConversionAsync(finalized.ConversionToken, Encoding.ASCII.GetBytes("force=post"));
            var status = (await conversion.CheckConversionAsync(started.Content.ConversionStatusToken, default)).Content;
            Assert.Equal(MediaConversionStatus.FINISHED, status.Status);
            var finished = await conversion.FinishConversionAsync(status.ConversionFinishedToken, new Dictionary<string, string>());
            Assert.Equal(location, finished.Content.MediaEntries.Single().MediaUrl); // the stand-in converts to its source

            var downloader = new BinaryDownloaderService(requests);
            var target = path + ".copy";
            Assert.True((await downloader.DownloadMediaAsync(new DownloadArgs(location, target) { UseTemporaryFile = true })).Succeeded());
            File.SetLastWriteTimeUtc(target, new DateTime(2001, 1, 1));
            Assert.True((await downloader.DownloadMediaAsync(new DownloadArgs(location, target) { CheckS3ETag = true })).Succeeded());
            Assert.Equal(2001, File.GetLastWriteTimeUtc(target).Year); // 304: the same file is not fetched again
        }

        [Fact]
        public async Task ForwardedAddressesTemplatesAndSettingsStayOnTheStandIn()
        {
            var proxy = new ProxyProvider(new ForwardService(requests)); // the editor's calls to lorvino.example
            var stored = await proxy.ProxyJsonWithAuth("PUT", "/api/v1/prefs", "{\"grid\":true}");
            Assert.Equal((200, "{\"grid\":true}"), ((await proxy.ProxyWithAuth("GET", "/api/v1/prefs")).statusCode, stored.data));
            Assert.Equal(404, (await proxy.ProxyWithAuth("GET", "/x")).statusCode);

            var json = "https://templates.example/templates.json"; // the editor's remote assets, and the template list
            await new ForwardService(requests).ForwardWithJsonDataAsync(json, "[{\"Id\":\"t1\",\"Version\":3,\"Extra\":1}]", HttpMethod.Put);
            var asset = await new AssetLoaderProvider(null, new ForwardService(requests)).LoadRemoteResource("//templates.example/templates.json");
            Assert.StartsWith("[{", Encoding.UTF8.GetString(asset.Response));
            var template = (await new TemplateService(requests).DownloadTemplatesJson(default)).Single();
            Assert.Equal(("t1", 3, 1), (template.Id, template.Version, (int)template.OriginalJson["Extra"]));

            var settings = new UserSettingsService(requests);
            Assert.True(await settings.SetBooleanSettingAsync("tips", true));
            Assert.Equal("{\"boolean_settings\":{\"tips\":true}}", await settings.GetUserSettingsAsync());
            tokens.CsrfToken = "forged";
            Assert.False(await settings.SetBooleanSettingAsync("tips", false));
        }
    }
}
