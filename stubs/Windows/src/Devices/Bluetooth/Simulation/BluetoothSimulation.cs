// Stand-in for the WinRT Bluetooth LE API (Windows.winmd), which exists only on Windows: it carries
// the members that 003_LorvinoBluetooth calls, over a simulated radio and phone (see Simulation/).
using System.Collections.Generic;
using System.Linq;
using Windows.Devices.Bluetooth.Advertisement;

namespace Windows.Devices.Bluetooth.Simulation
{
    /// <summary>
    /// The simulated surroundings of this machine's Bluetooth radio: the phones in range and the
    /// advertisement watchers that are listening. Tests switch the radio off and on.
    /// </summary>
    public static class BluetoothSimulation
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<ulong, SimulatedPhone> Phones = new Dictionary<ulong, SimulatedPhone>();
        private static readonly List<BluetoothLEAdvertisementWatcher> StartedWatchers = new List<BluetoothLEAdvertisementWatcher>();
        private static bool radioOn = true;

        /// <summary>
        /// Switching the radio off stops every watcher with RadioNotAvailable and drops every link.
        /// </summary>
        public static bool RadioOn
        {
            get
            {
                lock (Sync)
                {
                    return radioOn;
                }
            }
            set
            {
                List<BluetoothLEAdvertisementWatcher> stoppedWatchers;
                List<SimulatedPhone> droppedPhones;
                lock (Sync)
                {
                    radioOn = value;
                    stoppedWatchers = value ? new List<BluetoothLEAdvertisementWatcher>() : StartedWatchers.ToList();
                    droppedPhones = value ? new List<SimulatedPhone>() : Phones.Values.ToList();
                    stoppedWatchers.ForEach(watcher => StartedWatchers.Remove(watcher));
                }

                stoppedWatchers.ForEach(watcher => watcher.RaiseStopped(BluetoothError.RadioNotAvailable));
                droppedPhones.ForEach(phone => phone.Drop());
            }
        }

        internal static void Add(SimulatedPhone phone)
        {
            lock (Sync)
            {
                Phones[phone.Address] = phone;
            }
        }

        internal static SimulatedPhone FindPhone(ulong address)
        {
            lock (Sync)
            {
                return Phones.TryGetValue(address, out var phone) ? phone : null;
            }
        }

        internal static bool TryStart(BluetoothLEAdvertisementWatcher watcher)
        {
            lock (Sync)
            {
                if (radioOn && !StartedWatchers.Contains(watcher))
                {
                    StartedWatchers.Add(watcher);
                }

                return radioOn;
            }
        }

        internal static bool Stop(BluetoothLEAdvertisementWatcher watcher)
        {
            lock (Sync)
            {
                return StartedWatchers.Remove(watcher);
            }
        }

        internal static void Advertise(SimulatedPhone phone)
        {
            List<BluetoothLEAdvertisementWatcher> listeners;
            lock (Sync)
            {
                listeners = radioOn ? StartedWatchers.ToList() : new List<BluetoothLEAdvertisementWatcher>();
            }

            listeners.ForEach(watcher => watcher.Hear(phone));
        }
    }
}
