using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Core.Utils.Sync;
using JalleRio.Windows.Core.Utils.Threading;
using Xunit;

namespace Lorvino.Tests.Core
{
    public class SyncManagerTests
    {
        [Fact]
        public async Task SyncManagerRunsCommandsOneAtATimePriorityFirstAndSkipsALorvinoAlreadyQueued()
        {
            var fakes = new Fakes();
            fakes.Descriptors.AddRange(new[] { new LorvinoDescriptor(Lid.Create("l1")), new LorvinoDescriptor(Lid.Create("l2")) });
            var list = new SyncCommandList();
            var manager = new SyncManager(fakes, list, fakes, fakes, new ViewModelFakes(), new CancellationCoordinator(), fakes);
            var events = new List<SyncEvent>();
            fakes.Descriptors[1].LorvinoState.SyncEvents.Subscribe(events.Add);

            manager.PerformSynchronization();
            await WaitUntil(() => fakes.Ran.Count == 1 && list.Contains(fakes.Descriptors[1].Lid));
            manager.PerformSynchronization();
            await WaitUntil(() => fakes.Created == 4);
            Assert.False(list.Add(new Command(fakes, fakes.Descriptors[1])));
            manager.AddPriorityCommand(new Command(fakes, new LorvinoDescriptor(Lid.Create("l3"))));

            fakes.Release.SetResult(true);
            await WaitUntil(() => fakes.Ran.Count == 3 && !list.Contains(fakes.Descriptors[1].Lid));

            Assert.Equal(new[] { "l1", "l3", "l2" }, fakes.Ran);
            Assert.Equal(1, fakes.MaxRunning);
            Assert.Equal(SyncResult.Success, events.Single().Result);
        }

        [Fact]
        public void DescriptorFilterFindsByOidTitleStartOwnerAndFolder()
        {
            var fakes = new Fakes();
            var own = new LorvinoDescriptor(Lid.Create("l1")) { Oid = Oid.Create("o1"), Title = "Deck - Ann v2", OwnerId = UserId.Create("u1") };
            var shared = new LorvinoDescriptor(Lid.Create("l2")) { Oid = Oid.Create("o2"), Title = "Deck", OwnerId = UserId.Create("u2"), Fid = "f1" };
            fakes.Descriptors.AddRange(new[] { own, shared });
            var preferences = new ViewModelFakes { UserAccount = new UserAccount { UserId = UserId.Create("u1") } };
            var filter = new LorvinoDescriptorFilter(fakes, new FolderStore(), preferences);

            Assert.Same(shared, filter.GetLorvinoDescriptorByOid(Oid.Create("o2")));
            Assert.Null(filter.GetLorvinoDescriptorByOid(Oid.Create("o3")));
            Assert.Equal(new[] { own }, filter.FindLorvinoDescriptorsByTitleStartWith("Deck - Ann v"));

            var mine = new LorvinoFilter { LorvinoListView = LorvinoListView.MyOwnLorvinoList };
            Assert.True(filter.IsLorvinoVisible(own, mine));
            Assert.False(filter.IsLorvinoVisible(shared, mine));
            var folder = new LorvinoFilter { Fid = "f1" };
            Assert.True(filter.IsLorvinoVisible(shared, folder));
            Assert.False(filter.IsLorvinoVisible(own, folder));
            Assert.False(filter.IsLorvinoVisible(shared, new LorvinoFilter { SearchText = "ann" }));
        }

        private static async Task WaitUntil(Func<bool> condition)
        {
            for (var i = 0; i < 500 && !condition(); i++)
            {
                await Task.Delay(10);
            }

            Assert.True(condition());
        }

        private class Command : ISyncCommand
        {
            private readonly Fakes fakes;

            public Command(Fakes fakes, LorvinoDescriptor lorvinoDescriptor)
            {
                this.fakes = fakes;
                LorvinoDescriptor = lorvinoDescriptor;
            }

            public LorvinoDescriptor LorvinoDescriptor { get; }

            public async Task RunSyncProcessAsync()
            {
                lock (fakes)
                {
                    fakes.MaxRunning = Math.Max(fakes.MaxRunning, ++fakes.Running);
                    fakes.Ran.Add(LorvinoDescriptor.Lid.Value);
                }

                await fakes.Release.Task;
                System.Threading.Interlocked.Decrement(ref fakes.Running);
            }
        }

        private class Fakes : ISyncCommandManager, ILorvinoStore, IConnectionHealthChecker, IDiagnosticsLoggingHelper
        {
            public readonly List<LorvinoDescriptor> Descriptors = new List<LorvinoDescriptor>();
            public readonly List<string> Ran = new List<string>();
            public readonly TaskCompletionSource<bool> Release = new TaskCompletionSource<bool>();
            public int Running, MaxRunning, Created;

            private static Exception No => new NotSupportedException();

            public Task<SyncAction> DetermineSyncActionAsync(LorvinoDescriptor lorvinoDescriptor) => Task.FromResult(SyncAction.Upload);
            public Task<bool> CanLorvinoBeAddedToQueue(LorvinoDescriptor lorvinoDescriptor) => Task.FromResult(true);
            public Task<ISyncCommand> CreateSyncCommandAsync(LorvinoDescriptor lorvinoDescriptor)
            {
                System.Threading.Interlocked.Increment(ref Created);
                return Task.FromResult<ISyncCommand>(new Command(this, lorvinoDescriptor));
            }

            public IReadOnlyList<LorvinoDescriptor> LorvinoDescriptors => Descriptors.ToList();
            public Task<IReadOnlyList<LorvinoDescriptor>> LoadLorvinoDescriptorsAsync() => throw No;
            public Task<LorvinoDescriptor> CreateNewLocalLorvino() => throw No;
            public Task<bool> SaveLorvinoDescriptorAsync(LorvinoDescriptor lorvinoDescriptor) => throw No;
            public Task<string> GetLorvinoXmlContent(Lid lid) => throw No;
            public Task<bool> SaveLorvinoXmlAsync(Lid lid, string lorvinoXml) => throw No;
            public string GetLorvinoXmlFilePath(Lid lid) => throw No;
            public Task<bool> CopyLorvinoFilesAsync(Lid sourceLid, Lid targetLid) => throw No;
            public Task<bool> DeleteLorvinoAsync(Lid lid) => throw No;
            public string UpdateLorvinoXmlWithUploadedMediaEntities(string lorvinoXml, IDictionary<string, UploadMediaEntity> mediaEntities) => throw No;

            public bool IsOnline => true;
            public IObservable<bool> StatusChanged => System.Reactive.Linq.Observable.Never<bool>();
            public void LogException(Exception exception) => throw exception;
        }
    }
}
