/*
 * Exercises upload, download, conflict resolution, a refused upload, loading of the store and the
 * retry buttons through the real sync classes against a backend server started for each test. The
 * constructor starts the server, registers and logs in one user so the token store holds the
 * session and CSRF tokens, then builds media, store, command factory, command manager, sync
 * manager and editor state machine in dependency order over SyncFakes. Each test prepares
 * presentations locally or on the server, sets off a sync, and reads the outcome from the
 * descriptor's SyncEvents through SyncAsync, or polls with WaitUntil when the effect lands in a
 * later, queued sync. Dispose stops the server and removes the test's storage folder where it can.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Core.Utils.Pdom;
using JalleRio.Windows.Core.Utils.Platform;
using JalleRio.Windows.Core.Utils.Sync;
using JalleRio.Windows.Core.Utils.Threading;
using JalleRio.Windows.Core.ViewModels.Dialogs;
using JalleRio.Windows.Services.Fluent;
using JalleRio.Windows.Services.Services;
using Lorvino.Backend;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Utils;
using Lorvino.Pitch.Utils.IO;
using Lorvino.Pitch.Utils.Lorvino;
using Lorvino.Pitch.Utils.Sync;
using Lorvino.Pitch.ViewModels.Dialogs;
using Lorvino.Tests.Core;
using Xunit;

namespace Lorvino.Tests.Sync
{
    /// <summary>
    /// Sync as the program joins it (SyncManager → PitchSyncCommandManager → PitchSyncCommandFactory →
    /// PitchSyncCommand / PitchDownloadCommand), against the backend stand-in, signed in as Ann.
    /// </summary>
    public class SyncTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of this class for each test, so every test gets its own
        /// server and storage folder.
        /// </summary>
        private readonly BackendServer server = new BackendServer();
        /// <summary>
        /// Handed to the request factory below, then filled with the tokens returned by the login.
        /// </summary>
        private readonly ServiceTokenStore tokens = new ServiceTokenStore();
        private readonly SyncFakes fakes = new SyncFakes();
        private readonly FluentRequestFactory requests;
        private readonly LorvinoXmlService xml;
        private readonly LorvinoService lorvinos;
        private readonly PitchLorvinoStore store;
        private readonly ThumbnailImageCache thumbnails;
        private readonly MediaStore mediaStore;
        private readonly PitchMediaManager media;
        private readonly PitchSyncCommandManager commands;
        private readonly SyncManager syncManager;
        private readonly SyncMachine machine;

        public SyncTests()
        {
            server.Start();
            requests = new FluentRequestFactory(tokens, server.BaseUrl.ToString());
            // Registers the account before logging in; a constructor cannot await, so this call
            // blocks with Wait and the login with Result.
            requests.Create(HttpMethod.Post, "api/users").WithJson(new { Email = "a@x.example", Password = "pw", FirstName = "Ann" }).SendAsync().Wait();
            var session = new UserService(requests).LoginAsync("a@x.example", "pw", default).Result;
            (tokens.SessionToken, tokens.CsrfToken) = (session.SessionToken, session.CsrfToken);

            var files = new FileManager();
            var logging = new StructuredLogging(fakes);
            var diagnostics = new DiagnosticsLoggingHelper(fakes);
            mediaStore = new MediaStore(fakes, files);
            // The media manager is built before the pdom provider and the store, which both take
            // it.
            media = new PitchMediaManager(mediaStore, new HashProvider(), new BinaryDownloaderService(requests), fakes, new PitchUrlRewriter());
            var pdom = new PdomServiceProvider(media);
            thumbnails = new ThumbnailImageCache(fakes, files);
            xml = new LorvinoXmlService(requests);
            lorvinos = new LorvinoService(requests);
            // This store starts with no descriptors loaded, which the store-loading test asserts
            // before its sync.
            store = new PitchLorvinoStore(null, files, new SerializationHelper(), pdom, media, fakes, thumbnails, logging, new KeyGenerator(),
                new RobustFileManager(), diagnostics, fakes);
            var folders = new FolderStore(fakes, new RobustFileManager());
            var utility = new PitchLorvinoSyncUtility(media, null, mediaStore, files, diagnostics, thumbnails, new PdfToSwfMediaHelper(media),
                new CompressionLibrary(), xml);
            // The same factory is later passed twice to both the command manager and the state
            // machine, filling two parameters in each.
            var factory = new PitchSyncCommandFactory(xml, store, diagnostics, pdom, media, thumbnails, logging, mediaStore, new CompressionLibrary(),
                new PreviewUploaderService(requests), new MediaUploaderService(requests), files, lorvinos, null, folders, new KeyGenerator(),
                utility, new PitchCoeditService(requests), new UnneededRemoteLorvinoRemover(lorvinos, fakes, diagnostics), null);
            // One command list shared by the command manager and the sync manager.
            var list = new SyncCommandList();
            commands = new PitchSyncCommandManager(list, null, logging, fakes, store, factory, factory);
            syncManager = new SyncManager(commands, list, store, fakes, new ViewModelFakes(), new CancellationCoordinator(), diagnostics);
            // The account view model is shared by the copier, the conflict dialog and SyncDialogs.
            var account = new ViewModelFakes { UserAccount = new UserAccount { FirstName = "Ann" } };
            var copier = new PitchLorvinoCopier(null, store, fakes, fakes, syncManager, account, logging);
            // A lambda, so each conflict builds a new resolution view model over this test's
            // copier, store and folders.
            var dialogs = new SyncDialogs(account, () => new PitchConflictResolutionViewModel(account, logging, copier, new KeyGenerator(),
                new LorvinoDescriptorFilter(store, folders, account), account));
            machine = new SyncMachine(new PitchInitialEditorStateLookup(fakes, commands), syncManager, factory, fakes, dialogs,
                new PitchConflictResolver(dialogs, syncManager, factory, store));
        }

        public void Dispose()
        {
            // The server is stopped before the folder is removed.
            server.Dispose();
            try
            {
                // Recursive delete of the whole per-test storage tree.
                Directory.Delete(fakes.LorvinoStorageRoot, true);
            }
            catch (IOException)
            {
                // A sync asked for during another one runs after it, and may still be writing here.
            }
        }

        [Fact]
        public async Task ANewLocalLorvinoIsUploadedWithItsMediaXmlAndThumbnail()
        {
            const string localUrl = "https://lorvino-local/pic.png";
            // The asset's URL is local, so the upload must send the media and point the xml at the
            // uploaded copy.
            var local = await CreateLocalAsync("<lorvino><asset kind=\"image\" id=\"a1\" url=\"" + localUrl + "\"/></lorvino>");
            // These thumbnail bytes are read back from the server's preview at the end of the
            // test.
            await thumbnails.SavePreviewThumbnailAsync(local.Lid, new byte[] { 137, 80, 78, 71 });
            Directory.CreateDirectory(mediaStore.GetMediaLibraryPath(local.Lid));
            // The file name comes from CreateMediaEntity for the same URL, so the media sits where
            // the media manager looks for it.
            File.WriteAllBytes(Path.Combine(mediaStore.GetMediaLibraryPath(local.Lid), media.CreateMediaEntity(localUrl).FileName), new byte[] { 1, 2 });

            // Checked before syncing: a new local presentation calls for an upload.
            Assert.Equal(SyncAction.Upload, await commands.DetermineSyncActionAsync(local));
            Assert.Equal(SyncResult.Success, await SyncAsync(local, SyncAllAsync));
            // After the upload the descriptor holds a valid server oid and counts as coming from
            // the server.
            Assert.True(local.Oid.IsValid() && local.IsLorvinoDescriptorDownloadedFromServer);
            // The media is uploaded and the xml, online and here, points at its online copy.
            var online = (await xml.DownloadLorvinoXmlAsync(local.Oid, default)).Content;
            Assert.Equal(online, await store.GetLorvinoXmlContent(local.Lid));
            // Parses the server's xml down to its single media asset and takes that asset's online
            // URL.
            var uploadedUrl = new PdomServiceProvider(media).ParseXml(online).MediaAssets.Single().OnlineAssetUrl;
            Assert.False(media.IsLocalUrl(uploadedUrl));
            // Fetched without WithAuth; the body must be the two bytes written above.
            Assert.Equal(new byte[] { 1, 2 }, (await requests.Create(HttpMethod.Get, uploadedUrl).TrySendAsync(default)).Body);
            // Read with WithAuth; the body must equal the thumbnail saved above.
            var preview = await requests.Create(HttpMethod.Get, "api/lorvinos/" + local.Oid.Value + "/previews/data_3").WithAuth().TrySendAsync(default);
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, preview.Body);
        }

        [Fact]
        public async Task ALorvinoChangedOnTheStandInIsDownloadedIntoTheStore()
        {
            var oid = await CreateRemoteAsync("<lorvino>v1</lorvino>");
            // Listed from the server, not on this computer yet: downloaded.
            var listed = new LorvinoDescriptor(store.GenerateNewUniqueLid()) { Oid = oid, CanEdit = true, Hash = HashProvider.Sha1Hex("<lorvino>v1</lorvino>") };
            // Added to the store before syncing so the sync can find it; the action is checked
            // next.
            await store.AddLorvinoDescriptorWithDefaultCoeditSessionStateAsync(listed);
            Assert.Equal(SyncAction.Download, await commands.DetermineSyncActionAsync(listed));
            Assert.Equal(SyncResult.Success, await SyncAsync(listed, SyncAllAsync));
            Assert.Equal("<lorvino>v1</lorvino>", await store.GetLorvinoXmlContent(listed.Lid));
            Assert.True(listed.IsDownloaded);
            // Once the content and the hash match, no further sync action is needed.
            Assert.Equal(SyncAction.None, await commands.DetermineSyncActionAsync(listed));

            // Changed elsewhere: the listing brings the server's hash, the coedit sync brings its xml.
            await xml.UploadLorvinoXmlAsync(oid, new CompressionLibrary().CompressWithZlibAndConvertToBase64("<lorvino>v2</lorvino>"));
            // Only the local hash changes; the new xml must come from the server.
            listed.Hash = HashProvider.Sha1Hex("<lorvino>v2</lorvino>");
            Assert.Equal(SyncResult.Success, await SyncAsync(listed, SyncAllAsync));
            Assert.Equal("<lorvino>v2</lorvino>", await store.GetLorvinoXmlContent(listed.Lid));
        }

        [Fact]
        public async Task AConflictShowsTheDialogAndMakeACopyKeepsBoth()
        {
            var oid = await CreateRemoteAsync("<lorvino>theirs</lorvino>");
            var mine = await CreateLocalAsync("<lorvino>mine</lorvino>");
            (mine.Oid, mine.Title, mine.IsDownloaded) = (oid, "Deck", true);
            // Saved so that the store holds the server's oid with local content that differs from
            // the server's.
            await store.SaveLorvinoDescriptorAsync(mine);
            // The editor goes into OpenLorvinoArgs and is bound to the same descriptor.
            var editor = new SyncEditor(fakes) { LorvinoDescriptor = mine };
            var args = new OpenLorvinoArgs { LorvinoDescriptor = mine, EditorViewModel = editor, OpeningMode = LorvinoOpeningMode.Edit, IsOnline = true, CanEdit = true };

            // Same oid but different xml locally and on the server: the lookup reports
            // VersionConflictError.
            var state = await new PitchInitialEditorStateLookup(fakes, commands).GetInitialEditorStateAsync(args);
            Assert.Equal(EditorDisplayState.VersionConflictError, state);
            // Running from the conflict state opens the conflict dialog, which SyncDialogs
            // accepts; the sync of the original reports Success.
            Assert.Equal(SyncResult.Success, await SyncAsync(mine, () => machine.RunAsync(args, state)));

            // The original now holds the server's version, the copy holds the local one, online too.
            // The sync that uploads the copy runs after any command for the original.
            var copy = store.LorvinoDescriptors.Single(d => d.Title == "Deck - Ann v1");
            await WaitUntil(() => copy.Oid.IsValid() && copy.IsLorvinoDescriptorDownloadedFromServer);
            Assert.Equal("<lorvino>theirs</lorvino>", await store.GetLorvinoXmlContent(mine.Lid));
            Assert.Equal("<lorvino>mine</lorvino>", (await xml.DownloadLorvinoXmlAsync(copy.Oid, default)).Content);
            // The server's copy of the original is unchanged.
            Assert.Equal("<lorvino>theirs</lorvino>", (await xml.DownloadLorvinoXmlAsync(oid, default)).Content);
        }

        [Fact]
        public async Task AnUploadTheStandInRefusesEndsInTheFailureDialogsResult()
        {
            var gone = await CreateRemoteAsync("<lorvino/>");
            // Deleting the just-created presentation leaves an oid for which the upload below is
            // refused.
            await lorvinos.DeleteRemoteLorvinoAsync(gone);
            var local = await CreateLocalAsync("<lorvino>mine</lorvino>");
            (local.Oid, local.SyncedVersion) = (gone, 0);
            var editor = new SyncEditor(fakes) { LorvinoDescriptor = local };
            // Activated through the Caliburn.Micro IActivate interface before the machine runs.
            await ((IActivate)editor).ActivateAsync(CancellationToken.None);
            var args = new OpenLorvinoArgs { LorvinoDescriptor = local, EditorViewModel = editor, OpeningMode = LorvinoOpeningMode.Edit, IsOnline = true, CanEdit = true };

            // Sets up the failed-upload follow-up before RunAsync, so the failure is picked up.
            machine.Follow(args);
            // Starts in UploadForCopy; the refused upload makes the sync report Failed.
            Assert.Equal(SyncResult.Failed, await SyncAsync(local, () => machine.RunAsync(args, EditorDisplayState.UploadForCopy)));
            // The failure dialog is answered in SyncDialogs, and the editor then ends in
            // EditorLoaded.
            await WaitUntil(() => editor.EditorDisplayState == EditorDisplayState.EditorLoaded);
            // The exact order of states set on the editor, repeats included.
            Assert.Equal(new[] { EditorDisplayState.UploadForCopy, EditorDisplayState.LorvinoCreation, EditorDisplayState.Unknown,
                EditorDisplayState.SyncLorvinoError, EditorDisplayState.EditorLoaded }, editor.Shown.ToArray());
            // The failed upload leaves the descriptor's oid as it was.
            Assert.Equal(gone, local.Oid);
        }

        [Fact]
        public async Task TheSyncLoadsAStoreNotLoadedYetAndALaterLoadKeepsItsDescriptors()
        {
            // Kept by an earlier run: this run's store has not loaded it yet.
            var earlier = new PitchLorvinoStore(null, new FileManager(), new SerializationHelper(), null, null, fakes, null, null,
                new KeyGenerator(), new RobustFileManager(), null, fakes);
            // Saved through a second store over the same SyncFakes, so the file lands in the same
            // storage root that the test's store reads.
            await earlier.SaveLorvinoXmlAsync((await earlier.CreateNewLocalLorvino()).Lid, "<lorvino>kept</lorvino>");
            Assert.Empty(store.LorvinoDescriptors);

            // Only the sync is started here; the test's store has not been loaded beforehand.
            await SyncAllAsync();
            await WaitUntil(() => store.LorvinoDescriptors.Any(d => d.Oid.IsValid() && d.IsLorvinoDescriptorDownloadedFromServer));
            // A later load returns the very instance the sync loaded, and only one descriptor, not
            // a second copy.
            Assert.Same(store.LorvinoDescriptors.Single(), Assert.Single(await store.LoadLorvinoDescriptorsAsync()));
        }

        [Fact]
        public async Task TheRetryButtonRetriesWhenClickedOrByEnterInBothFailureDialogs()
        {
            var editor = new SyncEditor(fakes) { LorvinoDescriptor = new LorvinoDescriptor(Lid.Create("l1")) };
            var texts = new ViewModelFakes();
            // Each dialog is answered once by button and once by Enter, each time with a new view
            // model.
            foreach (var byEnter in new[] { false, true })
            {
                Assert.True(await RetriesAsync(new PitchSyncLorvinoFailedViewModel(texts, texts, editor), byEnter, result => result.IsRetrying));
                Assert.True(await RetriesAsync(new PitchSaveLorvinoFailedBeforeReloadDialogViewModel(texts, texts, editor), byEnter,
                    result => result.IsRetrying));
            }
        }

        /// <summary>
        /// Both failure dialogs derive from CommonDialogViewModel&lt;T&gt;, so one helper drives
        /// either, and the caller's predicate reads the result.
        /// </summary>
        private static async Task<bool> RetriesAsync<T>(CommonDialogViewModel<T> dialog, bool byEnter, Func<T, bool> isRetrying)
        {
            if (byEnter)
            {
                // Accept stands for pressing Enter.
                dialog.Accept();
            }
            else
            {
                dialog.DefaultButtonClick();
            }

            // The dialog is answered before its result is awaited, so the result is read from a
            // dialog that has already been answered.
            return isRetrying(await dialog.WaitForResultAsync());
        }

        private async Task<LorvinoDescriptor> CreateLocalAsync(string lorvinoXml)
        {
            var local = await store.CreateNewLocalLorvino();
            // The hash is the SHA-1 hex of the xml, so the descriptor matches the content saved
            // next.
            local.Hash = HashProvider.Sha1Hex(lorvinoXml);
            await store.SaveLorvinoXmlAsync(local.Lid, lorvinoXml);
            return local;
        }

        private async Task<Oid> CreateRemoteAsync(string lorvinoXml)
        {
            // Created first to obtain an oid; the xml is then sent zlib-compressed and
            // Base64-encoded.
            var oid = (await lorvinos.CreateRemoteLorvinoAsync("2", DesktopPrivacyLevel.Public)).Oid;
            await xml.UploadLorvinoXmlAsync(oid, new CompressionLibrary().CompressWithZlibAndConvertToBase64(lorvinoXml));
            return oid;
        }

        /// <summary>
        /// The result of the next sync of the presentation that <paramref name="start"/> sets off.
        /// </summary>
        private static async Task<SyncResult> SyncAsync(LorvinoDescriptor lorvinoDescriptor, Func<Task> start)
        {
            // Subscribes before start runs, since ToTask subscribes at once, so an event raised
            // during start is still caught; with no event within 30 seconds the task fails with a
            // TimeoutException.
            var next = lorvinoDescriptor.LorvinoState.SyncEvents.FirstAsync().Timeout(TimeSpan.FromSeconds(30)).ToTask();
            await start();
            // Only the first event counts; later syncs of the same descriptor are ignored.
            return (await next).Result;
        }

        private Task SyncAllAsync()
        {
            // PerformSynchronization returns nothing to await, so callers learn the outcome
            // through SyncEvents or WaitUntil.
            syncManager.PerformSynchronization();
            return Task.CompletedTask;
        }

        private static async Task WaitUntil(Func<bool> condition)
        {
            // Polls at most 1000 times with 20 ms delays, about 20 seconds plus check time, and
            // stops as soon as the condition holds.
            for (var i = 0; i < 1000 && !condition(); i++)
            {
                await Task.Delay(20);
            }

            // Checked once more, so running out of time fails with an assertion instead of
            // returning silently.
            Assert.True(condition());
        }
    }
}
