/*
 * Links a BluetoothClicker to a Bluetooth LE peripheral that advertises the clicker's local name,
 * and passes GATT reads, writes and notifications between them. The constructor creates the
 * clicker with this class's callbacks, turns its service and characteristic identifiers into GUIDs
 * and starts an advertisement watcher. An advertisement stops the watcher and, unless a connection
 * is already up, runs SubscribeToDeviceAsync, which finds the service, enables notifications and
 * watches the connection status. While connected, a 3-second timer restarts the watcher, and each
 * advertisement that arrives re-arms the timer, so the watcher serves as a repeated presence
 * check. Session state goes out through StateChanged and clicker commands through
 * NavigationCommandRequested.
 */
namespace Lorvino.Bluetooth
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Runtime.InteropServices.WindowsRuntime;
    using System.Threading;
    using System.Threading.Tasks;
    using Windows.Devices.Bluetooth;
    using Windows.Devices.Bluetooth.Advertisement;
    using Windows.Devices.Bluetooth.GenericAttributeProfile;
    using Windows.Foundation;
    using Windows.Security.Cryptography;
    using Windows.Storage.Streams;
    using Base.Interfaces;
    using Base.Model.Enums;
    using Base.Model.NavigationCommands;
    using Model;
    using JalleRio.Windows.Common.Models;
    using JalleRio.Windows.Common.Utils;
    
    internal sealed partial class BluetoothSession : IBluetoothSession, IDisposable
    {
        /// <summary>
        /// Window after construction during which failed subscription attempts are rescheduled;
        /// timeoutCancellationSource is cancelled when it ends.
        /// </summary>
        private static readonly TimeSpan ConnectionRetryTimeOut = TimeSpan.FromMinutes(1);

        private readonly BluetoothClicker clicker;
        /// <summary>
        /// Characteristics found on the current device, keyed by UUID; reads, writes and updates
        /// for any UUID missing here are dropped. Cleared whenever a subscription attempt starts or
        /// fails.
        /// </summary>
        private readonly Dictionary<Guid, GattCharacteristic> subscribedCharacteristics;
        /// <summary>
        /// Device objects and notification or connection-status subscriptions owned by the current
        /// connection, released together whenever a new attempt starts or an attempt fails.
        /// </summary>
        private readonly List<IDisposable> sessionSubscriptions;
        /// <summary>
        /// A BehaviorSubject, so a new subscriber first gets the latest state; before any event
        /// that state is ConnectionLost.
        /// </summary>
        private readonly ISubject<BluetoothSessionState> sessionStateStream;
        private readonly ISubject<NavigationCommand> navigationCommandStream;
        private readonly CancellationTokenSource timeoutCancellationSource;
        /// <summary>
        /// The clicker's characteristic descriptors, keyed by GUIDs built from their identifier
        /// bytes; they decide which characteristics may be read, which notify and which write type
        /// is used.
        /// </summary>
        private readonly Dictionary<Guid, CharacteristicDescriptor> usedCharacteristics;
        private readonly Guid serviceGuid;

        private BluetoothLEAdvertisementWatcher advertismentWatcher;

        private const int NOTCALLED = 0;
        private const int CALLED = 1;
        private int isDisposed = NOTCALLED;

        /// <summary>
        /// Pending 3-second watcher restart; a non-null value also means a connection has been
        /// made, which HasConnected reads.
        /// </summary>
        private IDisposable availibilityCheck;
        
        public BluetoothSession(UserId userId, Oid oid, uint revision)
        {
            this.subscribedCharacteristics = new Dictionary<Guid, GattCharacteristic>();
            this.sessionSubscriptions = new List<IDisposable>();
            
            this.clicker = new BluetoothClicker(
                userId,
                oid,
                revision,
                this.ReadCallback,
                this.WriteCallback,
                this.OnNavigationCommandArrived,
                this.ServerClickerConnectedCallback,
                this.ServerClickerFailedToConnectCallback,
                this.ServerClickerDisconnectedCallback);

            // The clicker gives the service identifier as bytes; GetGuidFromByteArray needs
            // exactly 16 of them.
            this.serviceGuid = this.GetGuidFromByteArray(this.clicker.GetServiceUuid());

            // ToDictionary throws if two descriptors map to the same GUID.
            this.usedCharacteristics = this.clicker
                .GetCharacteristics()
                .ToDictionary(t => this.GetGuidFromByteArray(t.identifier));

            this.sessionStateStream =
                new BehaviorSubject<BluetoothSessionState>(BluetoothSessionState.ConnectionLost);

            this.navigationCommandStream = new Subject<NavigationCommand>();

            this.timeoutCancellationSource = new CancellationTokenSource();
            // The one-minute retry window counts from construction, not from the first failed
            // attempt.
            this.timeoutCancellationSource.CancelAfter(ConnectionRetryTimeOut);
            
            // Started last because its handlers use the clicker and the streams set up above.
            this.RestartOrCreateAdvertismentWatcher();
        }

        public bool IsBluetoothDisabled { get; private set; }

        public IObservable<BluetoothSessionState> StateChanged => this.sessionStateStream;

        public IObservable<NavigationCommand> NavigationCommandRequested => this.navigationCommandStream;

        private bool HasConnected => this.availibilityCheck != null;

        /// <summary>
        /// Called by the clicker. Returns without action if the UUID is not on the current device,
        /// is unknown or not readable; a successful read is passed on through
        /// UpdateWithCharacteristic just like a notification, and a failed read status is ignored.
        /// </summary>
        private async Task ReadCallback(Guid uuid)
        {
            if (!this.subscribedCharacteristics.TryGetValue(uuid, out var characteristic)
                || !this.usedCharacteristics.TryGetValue(uuid, out var description))
            {
                return;
            }

            if (!description.canRead)
            {
                // attempted to read on characteristic we shouldn't read
                return;
            }
            
            GattReadResult readResult = await characteristic.ReadValueAsync();
            if (readResult.Status == GattCommunicationStatus.Success)
            {
                CryptographicBuffer.CopyToByteArray(readResult.Value, out var bytes);
                this.UpdateWithCharacteristic(uuid, bytes);
            }
        }
        
        /// <summary>
        /// Called by the clicker; the outcome is reported back with the UUID as 16 bytes.
        /// Exceptions other than the one caught below end the returned task with that exception.
        /// </summary>
        private async Task WriteCallback(Guid uuid, byte[] data)
        {
            if (!this.subscribedCharacteristics.TryGetValue(uuid, out var characteristic)
                || !this.usedCharacteristics.TryGetValue(uuid, out var description))
            {
                return;
            }

            try
            {
                using (var writer = new DataWriter())
                {
                    writer.WriteBytes(data);
                    GattWriteOption writeOption = description.writeType.AsGattWriteOption();
                    var result = await characteristic.WriteValueAsync(writer.DetachBuffer(), writeOption);
                    if (result == GattCommunicationStatus.Success)
                    {
                        // uuid.ToString("N") gives 32 hex digits with no dashes, which
                        // HexadecimalStringToByteArray turns into 16 bytes in the order they
                        // appear in the text.
                        this.clicker.HandleBluetoothWriteSucceeded(this.HexadecimalStringToByteArray(uuid.ToString("N")));
                    }
                    else
                    {
                        this.clicker.HandleBluetoothWriteFailed(this.HexadecimalStringToByteArray(uuid.ToString("N")));
                    }
                }
            }
            // The attribute cannot be written: matched by its HRESULT, as the message is worded in
            // the system's display language.
            catch (Exception writeException) when (writeException.HResult == unchecked((int)0x80650003))
            {
                this.clicker.HandleBluetoothWriteFailed(this.HexadecimalStringToByteArray(uuid.ToString("N")));
            }
        }

        /// <summary>
        /// The availability check is started before Connected is published, so HasConnected is
        /// already true for any observer that reacts to it.
        /// </summary>
        private void ServerClickerConnectedCallback()
        {
            this.StartBluetoothAvailabilityCheck();
            this.sessionStateStream.OnNext(BluetoothSessionState.Connected);
        }

        private void ServerClickerFailedToConnectCallback()
        {
            this.sessionStateStream.OnNext(BluetoothSessionState.Disconnected);
            this.Dispose();
        }

        private void ServerClickerDisconnectedCallback()
        {
            // A Closed clicker means shutdown was requested, so no BrokenConnection state is sent
            // and the session is not disposed here.
            if (this.clicker?.State == ClickerState.Closed)
            {
                // force close requested, do not disconnect yet
                return;
            }

            this.sessionStateStream.OnNext(BluetoothSessionState.BrokenConnection);
            this.Dispose();
        }

        private void AdvertismentWatcher_Received(
            BluetoothLEAdvertisementWatcher sender,
            BluetoothLEAdvertisementReceivedEventArgs args)
        {
            // Stopped first so that one advertisement causes one reaction; the availability timer
            // or HandleDeviceDisconnected starts the watcher again.
            this.advertismentWatcher.Stop();

            // Connected and the radio is fine, so the device is still present: the timer is
            // re-armed and later restarts the watcher. On first contact, or after the radio was
            // unavailable, the device is subscribed to again.
            if (this.HasConnected && !this.IsBluetoothDisabled)
            {
                this.StartBluetoothAvailabilityCheck();
                return;
            }

            this.SubscribeToDeviceAsync(args.BluetoothAddress).Forget();
            // Cleared right away, before the subscription finishes, because the task is not
            // awaited.
            this.IsBluetoothDisabled = false;
        }

        private void AdvertismentWatcher_Stopped(
            BluetoothLEAdvertisementWatcher sender,
            BluetoothLEAdvertisementWatcherStoppedEventArgs args)
        {
            // Only loss of the radio matters here; stops with any other error value, including
            // those caused by Stop calls in this class, are ignored.
            if (args.Error != BluetoothError.RadioNotAvailable)
            {
                return;
            }

            // A session that was connected reports ConnectionLost and keeps retrying through the
            // timer; one that never connected reports TimedOut.
            if (this.HasConnected)
            {
                this.sessionStateStream.OnNext(BluetoothSessionState.ConnectionLost);
                this.StartBluetoothAvailabilityCheck();
            }
            else
            {
                this.sessionStateStream.OnNext(BluetoothSessionState.TimedOut);
            }

            this.IsBluetoothDisabled = true;
        }

        /// <summary>
        /// Resolves the service and its characteristics on the device, subscribes to notifying
        /// ones, watches the connection, then tells the clicker it is done. Any failure along the
        /// way goes to the retry path in the catch block.
        /// </summary>
        public async Task SubscribeToDeviceAsync(ulong bluetoothAddress)
        {
            try
            {
                // Stale entries and subscriptions from an earlier device are removed so that
                // callbacks never reach characteristics of a dropped connection, nor do these
                // forward updates any more.
                this.sessionSubscriptions.DisposeAll();
                this.sessionSubscriptions.Clear();
                this.subscribedCharacteristics.Clear();

                var device = await BluetoothLEDevice.FromBluetoothAddressAsync(bluetoothAddress);
                // The device is released with the session's subscriptions.
                this.sessionSubscriptions.Add(device);
                GattDeviceServicesResult result = await device.GetGattServicesForUuidAsync(this.serviceGuid);
                // A missing service or an empty characteristic list is thrown so that the catch
                // block schedules another attempt.
                var service = result.Services.FirstOrDefault() ?? throw new Exception("Service has not been found.");
                var characteristicResult = await service.GetCharacteristicsAsync();
                var characteristics = characteristicResult?.Characteristics;
                if (characteristics == null || characteristics.Count == 0)
                {
                    throw new Exception("Cannot found any characteristics.");
                }

                // Characteristics the clicker does not describe are skipped and never stored.
                var myCharacteristics = characteristics.Where(t => this.usedCharacteristics.ContainsKey(t.Uuid));
                foreach (var characteristic in myCharacteristics)
                {
                    this.subscribedCharacteristics[characteristic.Uuid] = characteristic;
                    
                    // For a notifying characteristic, notifications are enabled on the device and
                    // ValueChanged is wrapped in an observable; keeping the subscription in
                    // sessionSubscriptions means disposing it removes the event handler.
                    if (this.usedCharacteristics[characteristic.Uuid].canNotify)
                    {
                        await characteristic
                            .WriteClientCharacteristicConfigurationDescriptorAsync(
                                GattClientCharacteristicConfigurationDescriptorValue.Notify);

                        this.sessionSubscriptions.Add(
                            Observable.FromEvent<TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs>,
                                    UpdateRequest>(
                                    handler => (sender, args) =>
                                    {
                                        CryptographicBuffer.CopyToByteArray(args.CharacteristicValue, out var bytes);
                                        handler.Invoke(new UpdateRequest(sender.Uuid, bytes));
                                    },
                                    handler =>
                                    {
                                        characteristic.ValueChanged += handler;
                                    },
                                    handler =>
                                    {
                                        characteristic.ValueChanged -= handler;
                                    })
                                .Subscribe(data => this.UpdateWithCharacteristic(data.Uuid, data.Data)));
                    }
                }

                // Done last, so the clicker hears about a finished connection only once every
                // characteristic is set up.
                await this.HandleDeviceConnectionStatusAsync(bluetoothAddress);
                this.clicker.HandleBluetoothConnectionFinished();
            }
            catch
            {
                // Clears what was set up before the failure, the same as at the start of an
                // attempt, so nothing from a half-built connection stays.
                this.sessionSubscriptions.DisposeAll();
                this.sessionSubscriptions.Clear();
                this.subscribedCharacteristics.Clear();

                // Another attempt one second later; the timer is tied to the cancellation token,
                // so once the minute has passed no more retries run. Example: a failure 70 s after
                // construction schedules nothing and ends the navigation stream with a
                // TimeoutException.
                Observable
                    .Timer(TimeSpan.FromSeconds(1))
                    .Subscribe(
                        _ => this.SubscribeToDeviceAsync(bluetoothAddress).Forget(),
                        this.timeoutCancellationSource.Token);

                if (this.timeoutCancellationSource.IsCancellationRequested)
                {
                    this.navigationCommandStream.OnError(new TimeoutException());
                }
            }
        }

        private async Task HandleDeviceConnectionStatusAsync(ulong bluetoothAddress)
        {
            // A separate device object just for watching the connection status.
            var device = await BluetoothLEDevice.FromBluetoothAddressAsync(bluetoothAddress);
            this.sessionSubscriptions.Add(
                Observable.FromEvent<TypedEventHandler<BluetoothLEDevice, object>, BluetoothLEDevice>(
                        handler => (sender, args) => { handler.Invoke(sender); },
                        typedHandler => device.ConnectionStatusChanged += typedHandler,
                        typedHandler => device.ConnectionStatusChanged -= typedHandler)
                    .Select(t => t.ConnectionStatus == BluetoothConnectionStatus.Connected)
                    .Throttle(TimeSpan.FromSeconds(1d))
                    .Where(isConnected => !isConnected)
                    .Take(1)
                    .Subscribe(_ => this.HandleDeviceDisconnected()));
            // Added after its handler, so that the handler is removed before the device is released.
            this.sessionSubscriptions.Add(device);
        }

        /// <summary>
        /// While the clicker is connected, a lost link reports ConnectionLost, clears the
        /// availability check so HasConnected is false, and restarts the watcher so the next
        /// advertisement subscribes again. Otherwise the navigation stream ends with an error, and
        /// a Subject sends nothing more after OnError.
        /// </summary>
        private void HandleDeviceDisconnected()
        {
            if (this.clicker.State == ClickerState.Connected)
            {
                this.sessionStateStream.OnNext(BluetoothSessionState.ConnectionLost);

                this.availibilityCheck?.Dispose();
                this.availibilityCheck = null;

                this.RestartOrCreateAdvertismentWatcher();
            }
            else
            {
                this.navigationCommandStream.OnError(new Exception("Connection lost"));
            }
        }

        private void OnNavigationCommandArrived(NavigationCommandStruct command)
        {
            this.navigationCommandStream.OnNext(command.ToNavigationCommand());
        }

        public void SendNavigationCommand(NavigationCommand navigationCommand)
        {
            this.clicker.ChangeNavigationCommand(navigationCommand);
        }
        
        /// <summary>
        /// Public entry for both notifications and reads; data for a UUID not on the current device
        /// is dropped.
        /// </summary>
        public void UpdateWithCharacteristic(Guid uuid, byte[] data)
        {
            if (!this.subscribedCharacteristics.ContainsKey(uuid))
            {
                return;
            }

            var byteArray = this.HexadecimalStringToByteArray(uuid.ToString("N"));
            this.clicker.HandleBluetoothUpdate(byteArray, data);
        }

        /// <summary>
        /// Reads two characters at each even index; for example "0a1B" gives { 0x0A, 0x1B }. An
        /// odd-length string makes the last Substring throw.
        /// </summary>
        public byte[] HexadecimalStringToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length)
                .Where(x => x % 2 == 0)
                .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                .ToArray();
        }

        public Guid GetGuidFromByteArray(byte[] uuid)
        {
            // BitConverter.ToString gives text like "0A-1B-…"; without the dashes, Guid.Parse
            // takes the 32 digits as written, so this is the inverse of
            // HexadecimalStringToByteArray(uuid.ToString("N")). Input that is not 16 bytes throws
            // a FormatException.
            return Guid.Parse(BitConverter.ToString(uuid).Replace("-", ""));
        }
        
        /// <summary>
        /// The first call creates the watcher, filtered by the clicker's advertised name, and
        /// attaches its handlers once; later calls stop it and start it again, so this works
        /// whether or not it is running.
        /// </summary>
        private void RestartOrCreateAdvertismentWatcher()
        {
            if (this.advertismentWatcher == null)
            {
                this.advertismentWatcher = new BluetoothLEAdvertisementWatcher(new BluetoothLEAdvertisementFilter()
                {
                    Advertisement = new BluetoothLEAdvertisement()
                    {
                        LocalName = this.clicker.AdvertisingId
                    }
                });

                this.advertismentWatcher.Received += this.AdvertismentWatcher_Received;
                this.advertismentWatcher.Stopped += this.AdvertismentWatcher_Stopped;
            }
            else
            {
                this.advertismentWatcher.Stop();
            }

            this.advertismentWatcher.Start();
        }

        private void StartBluetoothAvailabilityCheck()
        {
            // Cancels any pending restart, so only one timer is waiting at a time.
            this.availibilityCheck?.Dispose();
            this.availibilityCheck = Observable
                .Timer(TimeSpan.FromSeconds(3))
                .Subscribe(_ => this.RestartOrCreateAdvertismentWatcher());
        }
    }
}
