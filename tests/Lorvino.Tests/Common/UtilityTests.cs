/*
 * Exercises shared helpers: Rx operators that take a first value, progress arithmetic, task error
 * handling, URL and path helpers, zlib and zip output, exclusive file access, the container's
 * singleton aliasing, a single-holder lock and the connection health checker. Each test instance
 * gets its own temporary folder, which only the tests that need it create and Dispose deletes.
 * Time-based Rx code runs on a TestScheduler, so timeouts and polling fire only when a test
 * advances virtual time. The health-checker test also talks to a real local HTTP listener, so it
 * waits on real time as well.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Text;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Factory;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Utils;
using Microsoft.Reactive.Testing;
using Xunit;

namespace Lorvino.Tests.Common
{
    public class UtilityTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the GUID gives every test its own folder
        /// under the temp path.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "utility-tests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Most tests never create the folder, so the delete runs only when one did; passing
            // true removes its files and subfolders too.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TakeFirstVariantsTakeOnlyTheFirstMatchingValue()
        {
            var source = new Subject<int>();
            var taken = new List<int>();
            var completed = false;
            // 1 fails the predicate, 2 is taken and completes the sequence, and so the later 3 is
            // never seen.
            source.TakeFirst(x => x > 1).Subscribe(taken.Add, () => completed = true);
            source.OnNext(1);
            source.OnNext(2);
            source.OnNext(3);

            Assert.Equal(new[] { 2 }, taken);
            Assert.True(completed);

            var scheduler = new TestScheduler();
            Exception error = null;
            // 4 does not pass x > 5, so nothing matches; moving virtual time 2 seconds forward
            // reaches the timeout, and the error handler receives a TimeoutException.
            source.TakeFirstWithTimeout(x => x > 5, TimeSpan.FromSeconds(2), scheduler).Subscribe(_ => { }, e => error = e);
            source.OnNext(4);
            scheduler.AdvanceBy(TimeSpan.FromSeconds(2).Ticks);

            Assert.IsType<TimeoutException>(error);
        }

        [Fact]
        public void TakeFirstImmediatelyWithFallbackReadsOnlyAValueGivenAtOnce()
        {
            // A BehaviorSubject hands its current value to a new subscriber at once, so that value
            // is returned.
            Assert.True(new BehaviorSubject<bool>(true).TakeFirstImmediatelyWithFallback(false));
            // An empty ReplaySubject has nothing to give at once, so the fallback is returned.
            Assert.Equal("fallback", new ReplaySubject<string>(1).TakeFirstImmediatelyWithFallback("fallback"));
            // The timer would fire only after an hour, so the call returns the fallback instead of
            // waiting for it.
            Assert.Equal(7, Observable.Timer(TimeSpan.FromHours(1)).Select(_ => 1).TakeFirstImmediatelyWithFallback(7));
        }

        [Fact]
        public void ProgressOfAStepIsMappedOntoItsSlotInTheWhole()
        {
            // Step index 1 of 4 owns the slot from 25 to 50; half of that 25-wide slot adds 12.5,
            // which gives 37.5.
            Assert.Equal(37.5, 50d.ToCumulativeProgress(1, 4));
            // 0 percent of step index 2 of 4 is the start of its slot: 2 × 25 = 50.
            Assert.Equal(50, 0d.ToCumulativeProgress(2, 4));

            var reported = new List<double>();
            // 100 percent of step index 1 of 2 is the end of the second half, 50 + 50 = 100, and
            // exactly one value reaches the observer.
            Observer.Create<double>(reported.Add).NotifyProgress(100, 1, 2);
            Assert.Equal(new[] { 100d }, reported);
        }

        [Fact]
        public async Task FailuresAreIgnoredAndCancellationsRecognised()
        {
            // Awaiting a faulted task or a canceled task through IgnoreAllErrors throws nothing.
            await Task.FromException(new InvalidOperationException()).IgnoreAllErrors();
            await Task.FromCanceled(new System.Threading.CancellationToken(true)).IgnoreAllErrors();

            Assert.True(new TaskCanceledException().IsCanceledException());
            // An AggregateException counts as canceled only when it holds cancellations alone; one
            // other inner exception, or none at all, makes the result false.
            Assert.True(new AggregateException(new OperationCanceledException()).IsCanceledException());
            Assert.False(new AggregateException(new OperationCanceledException(), new IOException()).IsCanceledException());
            Assert.False(new AggregateException().IsCanceledException());
            Assert.False(new IOException().IsCanceledException());
        }

        [Fact]
        public void UrlsAndPathsAreTrimmedAndExtended()
        {
            // Returns everything after the last slash with the query and fragment removed; text
            // without a slash comes back whole.
            Assert.Equal("doc_pdf_page_1.swf", "a/b/doc_pdf_page_1.swf".GetLastUrlSegment());
            Assert.Equal("c.swf", "https://host/a/c.swf?v=1#top".GetLastUrlSegment());
            Assert.Equal("name", "name".GetLastUrlSegment());

            // The extension check ignores case; a different extension is kept and the new one
            // appended after it instead of replacing it.
            Assert.Equal("x.pbizw", "x.pbizw".EnsureExtension(".pbizw"));
            Assert.Equal("x.PBIZW", "x.PBIZW".EnsureExtension(".pbizw"));
            Assert.Equal("x.zip.pbizw", "x.zip".EnsureExtension(".pbizw"));
        }

        [Fact]
        public void ZlibOutputHasHeaderDeflateDataAndAdlerChecksum()
        {
            // Zlib output is a two-byte header, then raw deflate data, then a four-byte big-endian
            // Adler-32 checksum of the uncompressed bytes; this checks the header and the trailer
            // for a short input.
            var compressed = Convert.FromBase64String(new CompressionLibrary().CompressWithZlibAndConvertToBase64("Wikipedia"));

            Assert.Equal(new byte[] { 0x78, 0x9C }, compressed.Take(2));
            Assert.Equal(new byte[] { 0x11, 0xE6, 0x03, 0x98 }, compressed.Skip(compressed.Length - 4));

            // The accented characters check that the text is encoded as UTF-8, and the long run of
            // x makes the deflate data long.
            var text = "<lorvino title=\"Árvíztűrő\">" + new string('x', 5000) + "</lorvino>";
            compressed = Convert.FromBase64String(new CompressionLibrary().CompressWithZlibAndConvertToBase64(text));
            // DeflateStream reads raw deflate only, so the window skips the 2 header bytes and
            // leaves out the 4 checksum bytes: it starts at offset 2 and is length − 6 long.
            using (var inflater = new DeflateStream(new MemoryStream(compressed, 2, compressed.Length - 6), CompressionMode.Decompress))
            using (var reader = new StreamReader(inflater, Encoding.UTF8))
            {
                Assert.Equal(text, reader.ReadToEnd());
            }
        }

        [Fact]
        public void ZipArchiveHoldsEveryEntryUnderForwardSlashes()
        {
            Directory.CreateDirectory(folder);
            var source = Path.Combine(folder, "log.txt");
            File.WriteAllText(source, "log line");
            var zipPath = Path.Combine(folder, "out", "a.pbizw");

            // The compressed mode and the stored mode must produce the same entries; the second
            // pass overwrites the archive written by the first.
            foreach (var compress in new[] { true, false })
            {
                using (var zip = new CompressionLibrary().CreateZipFile(compress))
                {
                    // The entry name is given with a backslash, and the archive must hold it with
                    // a forward slash.
                    zip.AddFile(@"lid\a.xml", source);
                    zip.AddContent("system.json", "{}", Encoding.UTF8);
                    // The out folder does not exist yet, so Save has to create it for the first
                    // pass to succeed.
                    zip.Save(zipPath);
                }

                using (var archive = ZipFile.OpenRead(zipPath))
                {
                    // Entries keep the order in which they were added.
                    Assert.Equal(new[] { "lid/a.xml", "system.json" }, archive.Entries.Select(e => e.FullName));
                    using (var reader = new StreamReader(archive.GetEntry("lid/a.xml").Open()))
                    {
                        Assert.Equal("log line", reader.ReadToEnd());
                    }
                }
            }
        }

        [Fact]
        public async Task RobustFileManagerReadsNullForAMissingFileAndFailsOnAHeldOne()
        {
            var manager = new RobustFileManager();
            var path = Path.Combine(folder, "sub", "state.json");

            // A missing file reads as null instead of throwing.
            Assert.Null(await manager.ReadTextExclusivelyAsync(path));
            // The write creates the missing sub folder and returns true on success.
            Assert.True(await manager.WriteTextFileExclusivelyAsync(path, "{\"a\":1}"));
            Assert.Equal("{\"a\":1}", await manager.ReadTextExclusivelyAsync(path));

            // FileShare.None holds the file against any other open, so both calls below fail: the
            // write returns false and the byte read returns null.
            using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                Assert.False(await manager.WriteTextFileExclusivelyAsync(path, "{}"));
                Assert.Null(await manager.ReadAllBytesExclusively(path));
            }
        }

        [Fact]
        public void AnImplementationRegisteredUnderAnotherServiceIsTheSameSingleton()
        {
            var container = new SimpleContainer();
            // The singleton is registered for ISpecificService under the key IService;
            // RegisterImplementation then resolves requests for IService to that same
            // registration, so all three lookups return one instance.
            container
                .Singleton<ISpecificService, Service>("IService")
                .RegisterImplementation<IService, ISpecificService>();

            var service = container.GetInstance<ISpecificService>();
            Assert.NotNull(service);
            Assert.Same(service, container.GetInstance<IService>());
            Assert.Same(service, container.GetInstance<IService>());
        }

        [Fact]
        public void SingleExecutorIsHeldUntilReleased()
        {
            var executor = new SingleExecutor();

            // TryToAcquire does not block: a second call fails until the holder calls Release.
            Assert.True(executor.TryToAcquire());
            Assert.False(executor.TryToAcquire());
            executor.Release();
            Assert.True(executor.TryToAcquire());
        }

        [Fact]
        public async Task ConnectionHealthCheckerGoesOnlineAndOfflineWithTheBackend()
        {
            // Listening on port 0 gets a free port from the OS, which is released again for the
            // HttpListener to use.
            var port = FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // The answering loop runs in the background, and its task is not awaited.
            AnswerWithNotFound(listener).Forget();

            var scheduler = new TestScheduler();
            using (var checker = new ConnectionHealthChecker(new FixedUrl($"http://127.0.0.1:{port}/"), new Schedulers(scheduler)))
            {
                // The checker starts offline and stays so until its first check gets an answer.
                Assert.False(checker.IsOnline);

                // Subscribing before the scheduler advances ensures the first status change is
                // caught.
                var online = checker.StatusChanged.FirstAsync().ToTask();
                // One tick of virtual time starts the first check; the HTTP request itself is
                // real, so the test waits up to 10 real seconds. Any HTTP answer, even a 404,
                // counts as online.
                scheduler.AdvanceBy(1);
                Assert.True(await WithinSeconds(online, 10));
                Assert.True(checker.IsOnline);

                // Once the listener stops, the next check cannot connect; 15 virtual seconds reach
                // the next poll, and the change to offline must arrive within 15 real seconds.
                listener.Stop();
                var offline = checker.StatusChanged.FirstAsync().ToTask();
                scheduler.AdvanceBy(TimeSpan.FromSeconds(15).Ticks);
                Assert.False(await WithinSeconds(offline, 15));
                Assert.False(checker.IsOnline);
            }
        }

        private static async Task AnswerWithNotFound(HttpListener listener)
        {
            // The loop ends once the listener stops listening.
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                // Every request gets a 404 with no body; the checker only needs some answer.
                context.Response.StatusCode = 404;
                context.Response.Close();
            }
        }

        private static async Task<T> WithinSeconds<T>(Task<T> task, int seconds)
        {
            // Fails the test if the real-time delay ends first; otherwise the task's result is
            // returned.
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(seconds))));
            return await task;
        }

        private static int FreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        public interface IService
        {
        }

        public interface ISpecificService : IService
        {
        }

        private class Service : ISpecificService
        {
        }

        private class FixedUrl : IConnectionHealthCheckerUrlProvider
        {
            public FixedUrl(string url)
            {
                HealthCheckUrl = new Uri(url);
            }

            public Uri HealthCheckUrl { get; }
        }

        /// <summary>
        /// UI work and timer work both run on the one TestScheduler, so advancing it drives the
        /// checker's polling; tasks given to ScheduleTaskToRun run inline.
        /// </summary>
        private class Schedulers : ISchedulerHelper
        {
            public Schedulers(IScheduler scheduler)
            {
                UIScheduler = scheduler;
                TimerScheduler = scheduler;
            }

            public IScheduler UIScheduler { get; }
            public IScheduler TimerScheduler { get; }
            public TimeSpan TemporaryMessagesVisibleTime => TimeSpan.Zero;
            public TimeSpan MinimumLoadingTime => TimeSpan.Zero;
            public void ScheduleTaskToRun(Action action) => action();
            public void ScheduleTaskToRun(Func<Task> taskFactory) => taskFactory();
            public ITimeMeasure StartTimeMeasure() => new TimeMeasure(TimerScheduler, MinimumLoadingTime);
        }
    }
}
