// Stand-in for the WinRT Bluetooth LE API (Windows.winmd), which exists only on Windows: it carries
// the members that 003_LorvinoBluetooth calls, over a simulated radio and phone (see Simulation/).
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.Simulation;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    /// <summary>
    /// One characteristic of one connection to a simulated phone; after the link drops it answers
    /// Unreachable, as a stale characteristic does.
    /// </summary>
    public sealed class GattCharacteristic
    {
        private const int WriteNotPermitted = unchecked((int)0x80650003);
        private readonly SimulatedPhone phone;
        private volatile bool notifying;

        internal GattCharacteristic(SimulatedPhone phone, Guid uuid)
        {
            this.phone = phone;
            Uuid = uuid;
        }

        public Guid Uuid { get; }

        public event TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> ValueChanged;

        public Task<GattReadResult> ReadValueAsync()
        {
            return Task.FromResult(phone.TryRead(this, out var value)
                ? new GattReadResult(GattCommunicationStatus.Success, new ByteBuffer(value))
                : new GattReadResult(GattCommunicationStatus.Unreachable, null));
        }

        /// <summary>
        /// A write the phone refuses fails with the system's error, worded in its display language.
        /// </summary>
        public Task<GattCommunicationStatus> WriteValueAsync(IBuffer value, GattWriteOption writeOption)
        {
            if (phone.Refuses(this))
            {
                return Task.FromException<GattCommunicationStatus>(new COMException(
                    CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de"
                        ? "Das Attribut kann nicht geschrieben werden. (Ausnahme von HRESULT: 0x80650003)"
                        : "The attribute cannot be written. (Exception from HRESULT: 0x80650003)",
                    WriteNotPermitted));
            }

            return Task.FromResult(phone.Receive(this, ((ByteBuffer)value).Bytes)
                ? GattCommunicationStatus.Success
                : GattCommunicationStatus.Unreachable);
        }

        public Task<GattCommunicationStatus> WriteClientCharacteristicConfigurationDescriptorAsync(
            GattClientCharacteristicConfigurationDescriptorValue clientCharacteristicConfigurationDescriptorValue)
        {
            if (!phone.IsServing(this))
            {
                return Task.FromResult(GattCommunicationStatus.Unreachable);
            }

            notifying = clientCharacteristicConfigurationDescriptorValue == GattClientCharacteristicConfigurationDescriptorValue.Notify;
            return Task.FromResult(GattCommunicationStatus.Success);
        }

        internal void Notify(byte[] value)
        {
            if (notifying)
            {
                ValueChanged?.Invoke(this, new GattValueChangedEventArgs(new ByteBuffer(value)));
            }
        }
    }
}
