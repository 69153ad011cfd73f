// Stand-in for the WinRT Bluetooth LE API (Windows.winmd), which exists only on Windows: it carries
// the members that 003_LorvinoBluetooth calls, over a simulated radio and phone (see Simulation/).
using System;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Bluetooth.Simulation;
using Windows.Foundation;

namespace Windows.Devices.Bluetooth
{
    public sealed class BluetoothLEDevice : IDisposable
    {
        private readonly SimulatedPhone phone;

        internal BluetoothLEDevice(SimulatedPhone phone)
        {
            this.phone = phone;
        }

        public BluetoothConnectionStatus ConnectionStatus =>
            phone.IsConnected ? BluetoothConnectionStatus.Connected : BluetoothConnectionStatus.Disconnected;

        public event TypedEventHandler<BluetoothLEDevice, object> ConnectionStatusChanged;

        /// <summary>
        /// Null when no phone has that address.
        /// </summary>
        public static Task<BluetoothLEDevice> FromBluetoothAddressAsync(ulong bluetoothAddress)
        {
            return Task.FromResult(BluetoothSimulation.FindPhone(bluetoothAddress)?.CreateDevice());
        }

        /// <summary>
        /// Connects to the phone, as asking for its services does.
        /// </summary>
        public Task<GattDeviceServicesResult> GetGattServicesForUuidAsync(Guid serviceUuid)
        {
            return Task.FromResult(phone.Connect(serviceUuid));
        }

        /// <summary>
        /// Releases the device: it no longer hears of the phone's connection changes.
        /// </summary>
        public void Dispose()
        {
            phone.Release(this);
        }

        internal void RaiseConnectionStatusChanged()
        {
            ConnectionStatusChanged?.Invoke(this, null);
        }
    }
}
