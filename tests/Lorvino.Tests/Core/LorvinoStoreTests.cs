/*
 * Checks LorvinoStore against a real temporary folder: saving descriptors and XML, reloading them
 * with a fresh store, copying media, deleting, and generating Lids that avoid the stored ones.
 * TestStore passes the file, serialization, path, key and robust file helpers these tests use and
 * null for the other dependencies. It also overrides creation, XML rewriting and the load hook.
 * PathProvider puts every presentation, content path and temporary file under the one root that
 * Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Lorvino;
using Xunit;

namespace Lorvino.Tests.Core
{
    public class LorvinoStoreTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "lorvino-store-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public async Task DescriptorXmlAndFilesRoundTripThroughTheDisk()
        {
            var store = CreateStore();
            var descriptor = await store.CreateNewLocalLorvino();
            descriptor.Title = "Quarterly";
            descriptor.Oid = Oid.Create("oid-1");
            Assert.True(await store.SaveLorvinoDescriptorAsync(descriptor));
            Assert.True(await store.SaveLorvinoXmlAsync(descriptor.Lid, "<lorvino/>"));
            // The media file is written straight to disk, outside the store, to check that copying
            // picks it up.
            var mediaFolder = Path.Combine(root, descriptor.Lid.Value, "media");
            Directory.CreateDirectory(mediaFolder);
            File.WriteAllText(Path.Combine(mediaFolder, "a.png"), "png");

            // A new store (as after a restart) finds the presentation on disk.
            var reloaded = CreateStore();
            var loaded = Assert.Single(await reloaded.LoadLorvinoDescriptorsAsync());
            Assert.Equal(descriptor.Lid, loaded.Lid);
            Assert.Equal(descriptor.Oid, loaded.Oid);
            Assert.Equal("Quarterly", loaded.Title);
            // The load hook received the presentation's own folder: one entry for the one stored
            // presentation.
            Assert.Equal(Path.Combine(root, descriptor.Lid.Value), Assert.Single(reloaded.LoadedFrom));
            Assert.Equal("<lorvino/>", await reloaded.GetLorvinoXmlContent(loaded.Lid));
            // A Lid with nothing on disk gives null instead of an exception.
            Assert.Null(await reloaded.GetLorvinoXmlContent(Lid.Create("missing")));

            // Copying takes the media folder only; deleting removes the presentation and its folder.
            var target = reloaded.GenerateNewUniqueLid();
            Assert.True(await reloaded.CopyLorvinoFilesAsync(loaded.Lid, target));
            Assert.True(File.Exists(Path.Combine(root, target.Value, "media", "a.png")));
            // Only the media folder is copied; the XML file is not.
            Assert.False(File.Exists(Path.Combine(root, target.Value, LorvinoStore.LorvinoXmlFileName)));

            Assert.True(await reloaded.DeleteLorvinoAsync(loaded.Lid));
            Assert.False(Directory.Exists(Path.Combine(root, loaded.Lid.Value)));
            // Deleting also removes the descriptor from the store's in-memory list.
            Assert.Empty(reloaded.LorvinoDescriptors);
        }

        [Fact]
        public async Task NewLidsAvoidStoredPresentations()
        {
            // The stored presentation gets the Lid "taken" directly, not from the generator;
            // GenerateNewUniqueLid then draws "taken" twice, rejects both as in use and accepts
            // "free".
            var keys = new Queue<string>(new[] { "taken", "taken", "free" });
            var store = CreateStore(new FixedKeys(keys));
            Assert.True(await store.AddAndSaveLorvinoDescriptorAsync(new LorvinoDescriptor(Lid.Create("taken"))));

            Assert.Equal(Lid.Create("free"), store.GenerateNewUniqueLid());
            // The empty queue proves that exactly three keys were drawn; a fourth draw would throw
            // from Dequeue.
            Assert.Empty(keys);
        }

        private TestStore CreateStore(IKeyGenerator keyGenerator = null)
        {
            // Without a key source, the store uses a random KeyGenerator.
            return new TestStore(new PathProvider(root), keyGenerator ?? new KeyGenerator());
        }

        private class TestStore : LorvinoStore
        {
            public TestStore(IUserStoragePathProvider paths, IKeyGenerator keys)
                : base(null, new FileManager(), new SerializationHelper(), null, null, paths, null, null, keys,
                    new RobustFileManager(), null, null)
            {
            }

            public List<string> LoadedFrom { get; } = new List<string>();

            public override async Task<LorvinoDescriptor> CreateNewLocalLorvino()
            {
                var descriptor = new LorvinoDescriptor(GenerateNewUniqueLid());
                // Returns null when the descriptor could not be saved, so callers must check the
                // result.
                return await AddAndSaveLorvinoDescriptorAsync(descriptor) ? descriptor : null;
            }

            public override string UpdateLorvinoXmlWithUploadedMediaEntities(string lorvinoXml, IDictionary<string, UploadMediaEntity> mediaEntities)
            {
                // Leaves the XML unchanged, so these tests need no media upload.
                return lorvinoXml;
            }

            public override Task BeforeLoadingLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor, string lorvinoFullPath)
            {
                LoadedFrom.Add(lorvinoFullPath);
                return Task.CompletedTask;
            }
        }

        private class PathProvider : IUserStoragePathProvider
        {
            public PathProvider(string root)
            {
                LorvinoStorageRoot = root;
            }

            public string LorvinoStorageRoot { get; }

            /// <summary>
            /// Each presentation gets its own folder, named by its Lid, under the root.
            /// </summary>
            public string GetLorvinoFilesRootPath(Lid lid) => Path.Combine(LorvinoStorageRoot, lid.Value);

            public string GetPrezisContentPath() => LorvinoStorageRoot;

            public TemporaryFile GetTemporaryFile() => new TemporaryFile(Path.Combine(LorvinoStorageRoot, Guid.NewGuid().ToString("N")));
        }

        private class FixedKeys : IKeyGenerator
        {
            private readonly Queue<string> keys;

            public FixedKeys(Queue<string> keys)
            {
                this.keys = keys;
            }

            /// <summary>
            /// The requested length is ignored; keys come back in queue order.
            /// </summary>
            public string GenerateRandomKey(int length) => keys.Dequeue();
        }
    }
}
