using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Utils.Sync;
using JalleRio.Windows.Core.Utils.Sync.CreationArgs;
using Xunit;

namespace Lorvino.Tests.Core
{
    public class SyncCommandManagerTests
    {
        [Fact]
        public async Task SyncCommandManagerBuildsTheCommandOfTheChosenDirectionOnlyWhenItMayQueue()
        {
            var fakes = new SyncFakes();
            var manager = new Manager(fakes);
            var descriptor = new LorvinoDescriptor(Lid.Create("l1")) { ForceSynchronization = true };

            manager.Action = SyncAction.Upload;
            var upload = await manager.CreateSyncCommandAsync(descriptor);
            Assert.Equal("upload", ((Command)upload).Kind);
            Assert.True(((Command)upload).Forced);

            manager.Action = SyncAction.Download;
            Assert.Equal("download", ((Command)await manager.CreateSyncCommandAsync(descriptor)).Kind);

            manager.Action = SyncAction.None;
            Assert.Null(await manager.CreateSyncCommandAsync(descriptor));

            // Not twice in the queue, and not while its editor window is open.
            manager.Action = SyncAction.Upload;
            fakes.Queued.Add(descriptor.Lid);
            Assert.Null(await manager.CreateSyncCommandAsync(descriptor));
            fakes.Queued.Clear();
            fakes.Opened.OnNext(WindowId.CreateLorvinoWindowId(descriptor.Lid));
            Assert.False(await manager.CanLorvinoBeAddedToQueue(descriptor));
            fakes.Closed.OnNext(WindowId.CreateLorvinoWindowId(descriptor.Lid));
            Assert.NotNull(await manager.CreateSyncCommandAsync(descriptor));
        }

        private class Manager : SyncCommandManager
        {
            public Manager(SyncFakes f) : base(f, null, null, f, null, f, f)
            {
            }

            public SyncAction Action { get; set; }

            public override Task<SyncAction> DetermineSyncActionAsync(LorvinoDescriptor lorvinoDescriptor) => Task.FromResult(Action);
        }

        private class SyncFakes : ISyncCommandList, IChildWindowStatusMonitor,
            IObjectFactory<ISyncCommand, UploadCommandCreationArgs>, IObjectFactory<ISyncCommand, DownloadCommandCreationArgs>
        {
            public HashSet<Lid> Queued { get; } = new HashSet<Lid>();
            public Subject<WindowId> Opened { get; } = new Subject<WindowId>();
            public Subject<WindowId> Closed { get; } = new Subject<WindowId>();
            public IObservable<WindowId> ChildWindowOpened => Opened;
            public IObservable<WindowId> ChildWindowClosed => Closed;
            public bool IsAnyChildWindowOpened => false;
            public bool Contains(Lid lid) => Queued.Contains(lid);
            public ISyncCommand Create(UploadCommandCreationArgs args) => new Command("upload", args.LorvinoDescriptor, args.ForceSynchronization);
            public ISyncCommand Create(DownloadCommandCreationArgs args) => new Command("download", args.LorvinoDescriptor, false);
        }

        private class Command : ISyncCommand
        {
            public Command(string kind, LorvinoDescriptor lorvinoDescriptor, bool forced)
            {
                Kind = kind;
                LorvinoDescriptor = lorvinoDescriptor;
                Forced = forced;
            }

            public string Kind { get; }
            public bool Forced { get; }
            public LorvinoDescriptor LorvinoDescriptor { get; }
            public Task RunSyncProcessAsync() => Task.CompletedTask;
        }
    }
}
