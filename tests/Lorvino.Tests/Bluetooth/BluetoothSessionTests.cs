/*
 * Tests the Bluetooth session from the plug-in assembly against a simulated phone. A lazily loaded
 * factory creates each session, and a matching SimulatedPhone is built with the same service and
 * characteristic UUIDs. Tests wait on the session's StateChanged and NavigationCommandRequested
 * observables, each wait limited by Patience. Commands travel in both directions as 48-byte images
 * of their native struct, split into chunks of at most 20 bytes. Tests that change process-wide
 * state, the radio switch or the default UI culture, restore it in finally blocks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using Lorvino.Bluetooth.Base.Interfaces;
using Lorvino.Bluetooth.Base.Model.Enums;
using Lorvino.Bluetooth.Base.Model.NavigationCommands;
using Windows.Devices.Bluetooth.Simulation;
using Xunit;

namespace Lorvino.Tests.Bluetooth
{
    /// <summary>
    /// Drives the clicker plug-in as the program loads it, against the simulated phone and the
    /// native stand-in, whose service and characteristics these are.
    /// </summary>
    public class BluetoothSessionTests
    {
        /// <summary>
        /// Every SimulatedPhone is built with these three UUIDs; FromPhoneUuid carries the chunks
        /// the phone notifies, and ToPhoneUuid carries the writes the session makes.
        /// </summary>
        internal static readonly Guid ServiceUuid = Guid.Parse("6c9e0d2a-5b71-4f0e-9a43-2f1d8c7b5e10");
        internal static readonly Guid FromPhoneUuid = Guid.Parse("6c9e0d2a-5b71-4f0e-9a43-2f1d8c7b5e11");
        internal static readonly Guid ToPhoneUuid = Guid.Parse("6c9e0d2a-5b71-4f0e-9a43-2f1d8c7b5e12");
        /// <summary>
        /// Upper limit on every wait for a state or command, so a missed event fails with a timeout
        /// instead of hanging.
        /// </summary>
        internal static readonly TimeSpan Patience = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Lazy, so the plug-in assembly is loaded once, on first use, and shared by every test.
        /// </summary>
        private static readonly Lazy<IBluetoothSessionFactory> Factory = new Lazy<IBluetoothSessionFactory>(LoadFactory);
        /// <summary>
        /// Starts at 1000, so Interlocked.Increment makes the first id 1001 and keeps ids unique
        /// even if called from several threads.
        /// </summary>
        private static int lastUserId = 1000;

        // As the program's BluetoothConnector does: Bluetooth/Lorvino.Bluetooth.dll, the first
        // type that implements the factory interface.
        private static IBluetoothSessionFactory LoadFactory()
        {
            var folder = Path.GetDirectoryName(typeof(BluetoothSessionTests).Assembly.Location);
            // Loads the assembly from the Bluetooth folder beside the test assembly; First throws
            // if no type implements the interface, which is matched by its full name.
            var type = Assembly.LoadFrom(Path.Combine(folder, "Bluetooth", "Lorvino.Bluetooth.dll")).GetTypes()
                .First(t => t.GetInterface(typeof(IBluetoothSessionFactory).FullName) != null);
            return (IBluetoothSessionFactory)Activator.CreateInstance(type);
        }

        private static IBluetoothSession CreateSession(out SimulatedPhone phone)
        {
            var userId = Interlocked.Increment(ref lastUserId);
            // The phone name is built from the same values passed to CreateSession: id 1001 gives
            // the name LV-1001-oid1001-3 and the Oid oid1001, with 3 as the last argument.
            phone = new SimulatedPhone((ulong)userId, $"LV-{userId}-oid{userId}-3", ServiceUuid, FromPhoneUuid, ToPhoneUuid);
            return Factory.Value.CreateSession(UserId.Create(userId.ToString()), Oid.Create("oid" + userId), 3);
        }

        private static Task<BluetoothSessionState> Next(IBluetoothSession session, BluetoothSessionState state)
        {
            // Resolves with the first emission equal to the wanted state and faults with
            // TimeoutException after Patience; callers create it before the action that raises the
            // state, so the subscription already exists.
            return session.StateChanged.FirstAsync(s => s == state).Timeout(Patience).ToTask();
        }

        private static IBluetoothSession Connect(out SimulatedPhone phone)
        {
            var session = CreateSession(out phone);
            // Subscribed before Advertise, so the Connected transition cannot happen before anyone
            // listens.
            var connected = Next(session, BluetoothSessionState.Connected);
            phone.Advertise();
            // Blocks until connected; if the wait times out, Wait throws an AggregateException
            // that wraps the TimeoutException.
            connected.Wait();
            return session;
        }

        private static byte[] ImageOf(NavigationCommand command)
        {
            // 48 bytes is the native struct size, as the layout test asserts.
            var image = new byte[48];
            var pointer = Marshal.AllocHGlobal(image.Length);
            // false because the unmanaged block is freshly allocated; the struct is copied into
            // the array before the block is freed.
            Marshal.StructureToPtr(command.GetNativeStruct(), pointer, false);
            Marshal.Copy(pointer, image, 0, image.Length);
            Marshal.FreeHGlobal(pointer);
            return image;
        }

        private static void SendInChunks(SimulatedPhone phone, byte[] image)
        {
            // A 48-byte image goes out as chunks of 20, 20 and 8 bytes.
            for (var offset = 0; offset < image.Length; offset += 20)
            {
                phone.Notify(FromPhoneUuid, image.Skip(offset).Take(20).ToArray());
            }
        }

        [Fact]
        public async Task ACommandThePhoneSendsInChunksArrivesWhole()
        {
            using (var session = Connect(out var phone))
            {
                var sent = new GoToPathCommand(5, 6);
                var received = session.NavigationCommandRequested.FirstAsync().Timeout(Patience).ToTask();

                SendInChunks(phone, ImageOf(sent));

                // The explicit type argument compares through NavigationCommand's equality, so
                // type and fields must both match.
                Assert.Equal<NavigationCommand>(sent, await received);
            }
        }

        [Fact]
        public void ACommandTheProgramSendsReachesThePhone()
        {
            using (var session = Connect(out var phone))
            {
                var chunks = new BlockingCollection<byte[]>();
                // A write to any other characteristic is queued as null, which fails the test at
                // chunk.Length.
                phone.WriteReceived += (uuid, chunk) => chunks.Add(uuid == ToPhoneUuid ? chunk : null);
                var command = new MoveCameraCommand(1.5, -2, 300, 200, 0.25);

                session.SendNavigationCommand(command);

                var received = new List<byte>();
                // Gathers chunks until 48 bytes have arrived; TryTake returns false after
                // Patience, leaving a short array that fails the final comparison.
                while (received.Count < 48 && chunks.TryTake(out var chunk, Patience))
                {
                    // Each write must hold between 1 and 20 bytes.
                    Assert.InRange(chunk.Length, 1, 20);
                    received.AddRange(chunk);
                }
                Assert.Equal(ImageOf(command), received.ToArray());
            }
        }

        [Fact]
        public async Task TheSessionReportsConnectedThenConnectionLostWhenThePhoneDropsTheLink()
        {
            using (var session = Connect(out var phone))
            {
                var lost = Next(session, BluetoothSessionState.ConnectionLost);

                phone.Drop();

                Assert.Equal(BluetoothSessionState.ConnectionLost, await lost);
                // A lost link does not count as a disabled radio, unlike in the radio-off test,
                // where this is true.
                Assert.False(session.IsBluetoothDisabled);
            }
        }

        [Fact]
        public async Task AfterTheLinkComesBackACommandThePhoneSendsArrivesWhole()
        {
            using (var session = Connect(out var phone))
            {
                var lost = Next(session, BluetoothSessionState.ConnectionLost);
                phone.Drop();
                await lost;
                // The watcher restarts just after ConnectionLost, so the phone advertises until heard.
                var connected = Next(session, BluetoothSessionState.Connected);
                do
                {
                    phone.Advertise();
                }
                while (!connected.Wait(100));

                var sent = new MoveCameraCommand(1.5, -2, 300, 200, 0.25);
                var received = session.NavigationCommandRequested.FirstAsync().Timeout(Patience).ToTask();
                SendInChunks(phone, ImageOf(sent));

                Assert.Equal<NavigationCommand>(sent, await received);
            }
        }

        // The clicker stand-in takes a failed write as a failed connection, which the session
        // reports as Disconnected.
        [Fact]
        public async Task AWriteThePhoneCannotReachIsReportedAsFailed()
        {
            using (var session = Connect(out var phone))
            {
                // Subscribed before Drop, so the state cannot be missed.
                var disconnected = Next(session, BluetoothSessionState.Disconnected);
                phone.Drop();

                session.SendNavigationCommand(new FlyToOverviewCommand());

                Assert.Equal(BluetoothSessionState.Disconnected, await disconnected);
            }
        }

        [Fact]
        public async Task AWriteThePhoneRefusesIsReportedAsFailedInAnyDisplayLanguage()
        {
            var culture = CultureInfo.DefaultThreadCurrentUICulture;
            // DefaultThreadCurrentUICulture is process-wide, so the previous value is kept and
            // restored in finally.
            CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("de-DE");
            try
            {
                using (var session = Connect(out var phone))
                {
                    var disconnected = Next(session, BluetoothSessionState.Disconnected);
                    // Only writes to ToPhoneUuid are refused; the link itself stays up.
                    phone.RefuseWrites(ToPhoneUuid);

                    session.SendNavigationCommand(new FlyToOverviewCommand());

                    Assert.Equal(BluetoothSessionState.Disconnected, await disconnected);
                }
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentUICulture = culture;
            }
        }

        [Fact]
        public async Task APhoneThatHangsUpBreaksTheConnection()
        {
            using (var session = Connect(out var phone))
            {
                var broken = Next(session, BluetoothSessionState.BrokenConnection);

                // 48 zero bytes, which carry no valid command tag; the session answers with
                // BrokenConnection.
                SendInChunks(phone, new byte[48]);

                Assert.Equal(BluetoothSessionState.BrokenConnection, await broken);
            }
        }

        [Fact]
        public async Task WithTheRadioOffBeforeAnyConnectionTheSessionTimesOut()
        {
            // Set before the session is created and restored in finally, so later tests find the
            // radio on.
            BluetoothSimulation.RadioOn = false;
            try
            {
                // No phone advertises here, so the session is never connected.
                using (var session = CreateSession(out _))
                {
                    Assert.Equal(BluetoothSessionState.TimedOut, await Next(session, BluetoothSessionState.TimedOut));
                    Assert.True(session.IsBluetoothDisabled);
                }
            }
            finally
            {
                BluetoothSimulation.RadioOn = true;
            }
        }

        [Fact]
        public async Task DisposeUnhooksThePhoneAndASecondDisposeDoesNothing()
        {
            var session = Connect(out var phone);
            // A short 500 ms limit, because this wait is expected to time out once Dispose has
            // unhooked the phone.
            var received = session.NavigationCommandRequested.FirstAsync().Timeout(TimeSpan.FromMilliseconds(500)).ToTask();

            session.Dispose();
            SendInChunks(phone, ImageOf(new FlyToOverviewCommand()));

            await Assert.ThrowsAsync<TimeoutException>(() => received);
            // Record.Exception returns null when the call throws nothing, so a second Dispose must
            // be harmless.
            Assert.Null(Record.Exception(() => session.Dispose()));
        }
    }
}
