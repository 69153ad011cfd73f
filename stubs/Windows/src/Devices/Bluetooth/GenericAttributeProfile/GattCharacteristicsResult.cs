// Stand-in for the WinRT Bluetooth LE API (Windows.winmd), which exists only on Windows: it carries
// the members that 003_LorvinoBluetooth calls, over a simulated radio and phone (see Simulation/).
using System.Collections.Generic;

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public sealed class GattCharacteristicsResult
    {
        internal GattCharacteristicsResult(IReadOnlyList<GattCharacteristic> characteristics)
        {
            Characteristics = characteristics;
        }

        public IReadOnlyList<GattCharacteristic> Characteristics { get; }
    }
}
