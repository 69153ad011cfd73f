// Stand-in for the WinRT Bluetooth LE API (Windows.winmd), which exists only on Windows: it carries
// the members that 003_LorvinoBluetooth calls, over a simulated radio and phone (see Simulation/).
using System.Collections.Generic;

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public sealed class GattDeviceServicesResult
    {
        internal GattDeviceServicesResult(IReadOnlyList<GattDeviceService> services)
        {
            Services = services;
        }

        public IReadOnlyList<GattDeviceService> Services { get; }
    }
}
