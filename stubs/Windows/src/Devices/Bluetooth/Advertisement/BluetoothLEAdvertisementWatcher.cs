// Stand-in for the WinRT Bluetooth LE API (Windows.winmd), which exists only on Windows: it carries
// the members that 003_LorvinoBluetooth calls, over a simulated radio and phone (see Simulation/).
using Windows.Devices.Bluetooth.Simulation;
using Windows.Foundation;

namespace Windows.Devices.Bluetooth.Advertisement
{
    /// <summary>
    /// While started, hears the advertisements of simulated phones whose local name matches the
    /// filter. Without a radio it stops at once with RadioNotAvailable.
    /// </summary>
    public sealed class BluetoothLEAdvertisementWatcher
    {
        private readonly BluetoothLEAdvertisementFilter advertisementFilter;

        public BluetoothLEAdvertisementWatcher(BluetoothLEAdvertisementFilter advertisementFilter)
        {
            this.advertisementFilter = advertisementFilter;
        }

        public event TypedEventHandler<BluetoothLEAdvertisementWatcher, BluetoothLEAdvertisementReceivedEventArgs> Received;

        public event TypedEventHandler<BluetoothLEAdvertisementWatcher, BluetoothLEAdvertisementWatcherStoppedEventArgs> Stopped;

        public void Start()
        {
            if (!BluetoothSimulation.TryStart(this))
            {
                RaiseStopped(BluetoothError.RadioNotAvailable);
            }
        }

        public void Stop()
        {
            if (BluetoothSimulation.Stop(this))
            {
                RaiseStopped(BluetoothError.Success);
            }
        }

        internal void Hear(SimulatedPhone phone)
        {
            if (advertisementFilter.Advertisement?.LocalName == phone.LocalName)
            {
                Received?.Invoke(this, new BluetoothLEAdvertisementReceivedEventArgs(phone.Address));
            }
        }

        internal void RaiseStopped(BluetoothError error)
        {
            Stopped?.Invoke(this, new BluetoothLEAdvertisementWatcherStoppedEventArgs(error));
        }
    }
}
