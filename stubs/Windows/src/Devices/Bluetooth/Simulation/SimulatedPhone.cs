// Stand-in for the WinRT Bluetooth LE API (Windows.winmd), which exists only on Windows: it carries
// the members that 003_LorvinoBluetooth calls, over a simulated radio and phone (see Simulation/).
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace Windows.Devices.Bluetooth.Simulation
{
    /// <summary>
    /// A phone in range that a test drives: it advertises a local name, serves one GATT service,
    /// notifies values, takes the writes the program makes, and drops the link. Each connection
    /// gets characteristic objects of its own, as a reconnect does on a real device; a notification
    /// also reaches those of earlier connections that asked for it, as the system's do.
    /// </summary>
    public sealed class SimulatedPhone
    {
        private readonly object sync = new object();
        private readonly Guid serviceUuid;
        private readonly Guid[] characteristicUuids;
        private readonly List<BluetoothLEDevice> devices = new List<BluetoothLEDevice>();
        private readonly Dictionary<Guid, byte[]> values = new Dictionary<Guid, byte[]>();
        private readonly List<GattCharacteristic> handedOut = new List<GattCharacteristic>();
        private readonly HashSet<Guid> refusedWrites = new HashSet<Guid>();
        private IReadOnlyList<GattCharacteristic> connection;

        public SimulatedPhone(ulong address, string localName, Guid serviceUuid, params Guid[] characteristicUuids)
        {
            Address = address;
            LocalName = localName;
            this.serviceUuid = serviceUuid;
            this.characteristicUuids = characteristicUuids;
            BluetoothSimulation.Add(this);
        }

        public ulong Address { get; }

        public string LocalName { get; }

        public bool IsConnected
        {
            get
            {
                lock (sync)
                {
                    return connection != null;
                }
            }
        }

        /// <summary>
        /// Raised for every write the program makes to one of the phone's characteristics.
        /// </summary>
        public event Action<Guid, byte[]> WriteReceived;

        public void Advertise()
        {
            BluetoothSimulation.Advertise(this);
        }

        /// <summary>
        /// Sets the characteristic's value and notifies it to a connected program that subscribed.
        /// </summary>
        public void Notify(Guid characteristicUuid, byte[] value)
        {
            List<GattCharacteristic> characteristics;
            lock (sync)
            {
                values[characteristicUuid] = value;
                characteristics = connection == null
                    ? new List<GattCharacteristic>()
                    : handedOut.Where(c => c.Uuid == characteristicUuid).ToList();
            }

            characteristics.ForEach(characteristic => characteristic.Notify(value));
        }

        /// <summary>
        /// From now on the phone refuses writes to the characteristic, as an attribute without the
        /// write permission does.
        /// </summary>
        public void RefuseWrites(Guid characteristicUuid)
        {
            lock (sync)
            {
                refusedWrites.Add(characteristicUuid);
            }
        }

        public void Drop()
        {
            lock (sync)
            {
                if (connection == null)
                {
                    return;
                }

                connection = null;
            }

            RaiseConnectionStatusChanged();
        }

        internal BluetoothLEDevice CreateDevice()
        {
            var device = new BluetoothLEDevice(this);
            lock (sync)
            {
                devices.Add(device);
            }

            return device;
        }

        internal void Release(BluetoothLEDevice device)
        {
            lock (sync)
            {
                devices.Remove(device);
            }
        }

        internal GattDeviceServicesResult Connect(Guid requestedServiceUuid)
        {
            if (!BluetoothSimulation.RadioOn || requestedServiceUuid != serviceUuid)
            {
                return new GattDeviceServicesResult(new GattDeviceService[0]);
            }

            bool wasConnected;
            IReadOnlyList<GattCharacteristic> characteristics;
            lock (sync)
            {
                wasConnected = connection != null;
                connection = characteristics = characteristicUuids.Select(uuid => new GattCharacteristic(this, uuid)).ToList();
                handedOut.AddRange(characteristics);
            }

            if (!wasConnected)
            {
                RaiseConnectionStatusChanged();
            }

            return new GattDeviceServicesResult(new[] { new GattDeviceService(characteristics) });
        }

        internal bool IsServing(GattCharacteristic characteristic)
        {
            lock (sync)
            {
                return connection != null && connection.Contains(characteristic);
            }
        }

        internal bool Refuses(GattCharacteristic characteristic)
        {
            lock (sync)
            {
                return IsServing(characteristic) && refusedWrites.Contains(characteristic.Uuid);
            }
        }

        internal bool TryRead(GattCharacteristic characteristic, out byte[] value)
        {
            lock (sync)
            {
                value = null;
                return IsServing(characteristic) && values.TryGetValue(characteristic.Uuid, out value);
            }
        }

        internal bool Receive(GattCharacteristic characteristic, byte[] value)
        {
            if (!IsServing(characteristic))
            {
                return false;
            }

            WriteReceived?.Invoke(characteristic.Uuid, (byte[])value.Clone());
            return true;
        }

        private void RaiseConnectionStatusChanged()
        {
            List<BluetoothLEDevice> listeners;
            lock (sync)
            {
                listeners = devices.ToList();
            }

            listeners.ForEach(device => device.RaiseConnectionStatusChanged());
        }
    }
}
