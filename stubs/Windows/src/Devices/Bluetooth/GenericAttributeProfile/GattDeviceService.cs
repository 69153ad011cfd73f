// Stand-in for the WinRT Bluetooth LE API (Windows.winmd), which exists only on Windows: it carries
// the members that 003_LorvinoBluetooth calls, over a simulated radio and phone (see Simulation/).
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    /// <summary>
    /// The clicker service of one connection to a simulated phone.
    /// </summary>
    public sealed class GattDeviceService
    {
        private readonly IReadOnlyList<GattCharacteristic> characteristics;

        internal GattDeviceService(IReadOnlyList<GattCharacteristic> characteristics)
        {
            this.characteristics = characteristics;
        }

        public Task<GattCharacteristicsResult> GetCharacteristicsAsync()
        {
            return Task.FromResult(new GattCharacteristicsResult(characteristics));
        }
    }
}
