/*
 * Drives PitchEditorViewModel with every dependency except the Bluetooth connector supplied by
 * Fake, and records the Code of each call it emits in editorCalls. The scheduler fake runs UI work
 * immediately and timer work on a TestScheduler, so delays pass only when a test advances that
 * clock. The clicker test loads the Bluetooth plug-in assembly from disk and lets a fake connector
 * build a real session from it. It then talks to that session through a SimulatedPhone: commands
 * are marshalled to their 48-byte native image and sent in notifications, while the bytes the
 * plug-in writes back are collected one at a time for comparison.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Reflection;
using System.Runtime.InteropServices;
using JalleRio.Windows.Common.Core.Interfaces;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.Platform;
using Lorvino.Bluetooth.Base.Interfaces;
using Lorvino.Bluetooth.Base.Model.Enums;
using Lorvino.Bluetooth.Base.Model.NavigationCommands;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.Lorvino;
using Lorvino.Pitch.Utils;
using Lorvino.Pitch.Utils.Cef.Generated;
using Lorvino.Pitch.Utils.Cef.ServiceProviders;
using Lorvino.Pitch.ViewModels;
using Microsoft.Reactive.Testing;
using Windows.Devices.Bluetooth.Simulation;
using Lorvino.Tests.Bluetooth;
using Xunit;

namespace Lorvino.Tests.Presenting
{
    /// <summary>
    /// The editor view model with its services: live presenting and the clicker, with a session of the
    /// clicker plug-in over the simulated phone (the plug-in's service and characteristics).
    /// </summary>
    public class EditorTests
    {
        /// <summary>
        /// Virtual clock for the view model's timer scheduler; nothing timed fires until AdvanceBy
        /// is called.
        /// </summary>
        private readonly TestScheduler timer = new TestScheduler();
        /// <summary>
        /// A thread-safe queue, so calls raised on plug-in threads can be awaited with a timeout in
        /// NextEditorCall.
        /// </summary>
        private readonly BlockingCollection<string> editorCalls = new BlockingCollection<string>();
        private readonly PitchEditorViewModel editor;
        private readonly LorvinoDescriptor lorvino = new LorvinoDescriptor(Lid.Create("l7")) { Oid = Oid.Create("oid7"), SyncedVersion = 3 };

        public EditorTests()
        {
            // The default editor gets the program's real connector, which
            // WithoutSupportNoSessionIsMade shows reports no support here.
            editor = CreateEditor(new BluetoothConnector(new EnvironmentInfoProvider()));
        }

        private PitchEditorViewModel CreateEditor(IBluetoothConnector connector)
        {
            // Fakes answer members by accessor name, so the two scheduler properties are answered
            // as get_UIScheduler and get_TimerScheduler.
            var schedulers = new Fake<ISchedulerHelper>()
                .On("get_UIScheduler", _ => ImmediateScheduler.Instance).On("get_TimerScheduler", _ => timer);
            var account = new UserAccount { UserId = UserId.Create("4711") };
            // Every other dependency is an empty Fake, so calls into it do nothing and return
            // empty values.
            var viewModel = new PitchEditorViewModel(F<ITranslationManager>(), F<IPitchEditorClosingHandler>(), F<IPitchDialogDisplayer>(),
                F<IViewManager>(), F<IConnectionHealthChecker>(), F<IPitchDropDownMenuParser>(), F<IEmbeddedResourceManager>(),
                F<INewLorvinoCreator>(), F<IPitchDropDownMenuProvider>(), F<ILocalizationManager>(), F<ILorvinoShareViaLinkFunctionality>(),
                schedulers.Object, F<IThumbnailImageCache>(), F<IDialogStackViewModel>(), F<IPitchOnboardingProvider>(), F<IStructuredLogging>(),
                connector, new Fake<IPreferencesDataStorage>().On("get_UserAccount", _ => account).Object, F<IProductCapabilities>())
            {
                LorvinoDescriptor = lorvino
            };
            // Each call the view model publishes is reduced to its Code string for comparison.
            viewModel.Subscribe(call => editorCalls.Add(call.Code));
            return viewModel;
        }

        private static T F<T>() where T : class => new Fake<T>().Object;

        private static MobileClickerConnectionProvider Provider(IPitchEditorViewModel editor, IBluetoothConnector connector)
        {
            // Permission is always reported as granted, so the provider goes straight on to the
            // connector.
            var granted = new Fake<IBluetoothPermissionRegistrator>().On("get_IsBluetoothPermissionGranted", _ => true);
            return new MobileClickerConnectionProvider(granted.Object, connector) { EditorViewModel = editor, LorvinoDescriptor = editor.LorvinoDescriptor };
        }

        /// <summary>
        /// The expected status call is built through NativeToJsApi, so the test compares only the
        /// Code text.
        /// </summary>
        private static string Status(MobileClickerStatusMessage status) =>
            NativeToJsApi.MobileClickerConnectionStatusUpdate(new MobileClickerConnectionStatus(status)).Code;

        private static byte[] ImageOf(NavigationCommand command)
        {
            // The command's native struct is marshalled into 48 bytes of unmanaged memory and
            // copied back, giving the byte image the phone and plug-in exchange. StructureToPtr
            // gets false because the fresh block holds no old structure to free.
            var image = new byte[48];
            var pointer = Marshal.AllocHGlobal(image.Length);
            Marshal.StructureToPtr(command.GetNativeStruct(), pointer, false);
            Marshal.Copy(pointer, image, 0, image.Length);
            Marshal.FreeHGlobal(pointer);
            return image;
        }

        private static void Send(SimulatedPhone phone, NavigationCommand command)
        {
            var image = ImageOf(command);
            // The image goes out in notifications of at most 20 bytes: offsets 0, 20 and 40 give
            // chunks of 20, 20 and 8 bytes.
            for (var offset = 0; offset < image.Length; offset += 20)
            {
                phone.Notify(BluetoothSessionTests.FromPhoneUuid, image.Skip(offset).Take(20).ToArray());
            }
        }

        private string NextEditorCall()
        {
            // Waits up to BluetoothSessionTests.Patience for a call and fails with a message
            // rather than blocking forever.
            Assert.True(editorCalls.TryTake(out var call, BluetoothSessionTests.Patience), "the editor got no call");
            return call;
        }

        [Fact]
        public void ThePhoneDrivesTheEditorAndTheEditorDrivesThePhone()
        {
            var factory = LoadPluginFactory();
            IBluetoothSession session = null;
            // The fake connector reports support, and on Connect it builds a real plug-in session
            // from its three arguments, keeping that session for the test to watch.
            var connector = new Fake<IBluetoothConnector>().On("get_IsSupported", _ => true)
                .On("Connect", args => session = factory.CreateSession((UserId)args[0], (Oid)args[1], (uint)args[2])).Object;
            var clickerEditor = CreateEditor(connector);
            var phone = new SimulatedPhone(4711, "LV-4711-oid7-3", BluetoothSessionTests.ServiceUuid, BluetoothSessionTests.FromPhoneUuid, BluetoothSessionTests.ToPhoneUuid);
            var toPhone = new BlockingCollection<byte>();
            // Each written chunk is flattened into single bytes, so taking 48 of them rebuilds one
            // command however it was chunked.
            phone.WriteReceived += (uuid, chunk) => Array.ForEach(chunk, toPhone.Add);
            var provider = Provider(clickerEditor, connector);

            // The 4 and 2 given here come back as the GoToPathCommand sent to the phone once it
            // connects.
            Assert.True(provider.ConnectFirstMobileClicker(4, 2).Result);
            // The wait for Connected is set up before the phone advertises, so the state change
            // cannot be missed; Timeout turns a stall into a failure.
            var connected = session.StateChanged.FirstAsync(s => s == BluetoothSessionState.Connected).Timeout(BluetoothSessionTests.Patience).ToTask();
            phone.Advertise();
            connected.Wait();

            // Connected shows a second later, and the phone is told where the editor stands.
            Assert.Equal(0, editorCalls.Count);
            // One virtual second releases the delayed Connected status.
            timer.AdvanceBy(TimeSpan.FromSeconds(1).Ticks);
            Assert.Equal(Status(MobileClickerStatusMessage.Connected), NextEditorCall());
            Assert.Equal(ImageOf(new GoToPathCommand(4, 2)), Enumerable.Range(0, 48).Select(_ => toPhone.Take()).ToArray());

            // The echo of the editor's own command is dropped; only path and overview commands reach the editor.
            Send(phone, new GoToPathCommand(4, 2));
            Send(phone, new MoveCameraCommand(1, 2, 3, 4, 5));
            Send(phone, new FlyToOverviewCommand());
            Send(phone, new GoToPathCommand(7, 1));
            // Only two calls arrive, in send order: neither the echoed GoToPath(4, 2) nor the
            // camera move produced one.
            Assert.Equal(NativeToJsApi.FlyToOverview().Code, NextEditorCall());
            Assert.Equal(NativeToJsApi.GoToPath(7, 1).Code, NextEditorCall());

            // A NavigationProvider bound to the same editor sends its overview command to the
            // phone as the same 48-byte image.
            new NavigationProvider { EditorViewModel = clickerEditor }.FlyToOverview();
            Assert.Equal(ImageOf(new FlyToOverviewCommand()), Enumerable.Range(0, 48).Select(_ => toPhone.Take()).ToArray());

            // Cancelling reports Disconnected and leaves no further call queued.
            provider.CancelConnectToMobileClicker();
            Assert.Equal(Status(MobileClickerStatusMessage.Disconnected), NextEditorCall());
            Assert.Equal(0, editorCalls.Count);
        }

        [Fact]
        public void ClosingTheEditorEndsTheRemotePresentation()
        {
            // Marks a remote session as ongoing on the shared editor, so closing has a
            // presentation to end.
            new MeetingProvider(F<IUserAuthenticator>()) { EditorViewModel = editor, LorvinoDescriptor = lorvino }.SetIsRemoteSessionOngoing(true);
            var closes = false;

            // CanClose answers through its callback: with a remote session ongoing it still allows
            // closing, and it also tells the page to end the presentation.
            editor.CanClose(ok => closes = ok);

            Assert.True(closes);
            Assert.Equal(NativeToJsApi.EndRemotePresentation().Code, NextEditorCall());
        }

        [Fact]
        public void WithoutSupportNoSessionIsMade()
        {
            var connector = new BluetoothConnector(new EnvironmentInfoProvider());

            Assert.False(connector.IsSupported);
            Assert.False(Provider(editor, connector).ConnectFirstMobileClicker(0, 0).Result);
            // The editor's own connect path also refuses when there is no support.
            Assert.False(editor.ConnectToBluetooth(0, 0));
            // With no session, a navigation command plus five virtual seconds still yield no call,
            // so nothing was held for later delivery.
            editor.Navigate(new GoToPathCommand(1, 1));
            timer.AdvanceBy(TimeSpan.FromSeconds(5).Ticks);
            Assert.Equal(0, editorCalls.Count);
        }

        // As the program's BluetoothConnector loads it: Bluetooth/Lorvino.Bluetooth.dll beside the program.
        private static IBluetoothSessionFactory LoadPluginFactory()
        {
            // The plug-in path is relative to the test assembly's folder, so the Bluetooth
            // subfolder must sit beside it.
            var folder = Path.GetDirectoryName(typeof(EditorTests).Assembly.Location);
            // The factory type is found by the interface's full name; First throws if there is
            // none. The cast below still needs the same interface type the test sees, and
            // CreateInstance needs a parameterless constructor.
            var type = Assembly.LoadFrom(Path.Combine(folder, "Bluetooth", "Lorvino.Bluetooth.dll")).GetTypes()
                .First(t => t.GetInterface(typeof(IBluetoothSessionFactory).FullName) != null);
            return (IBluetoothSessionFactory)Activator.CreateInstance(type);
        }
    }
}
