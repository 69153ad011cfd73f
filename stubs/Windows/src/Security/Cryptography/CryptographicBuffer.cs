// Stand-in for the WinRT Bluetooth LE API (Windows.winmd), which exists only on Windows: it carries
// the members that 003_LorvinoBluetooth calls, over a simulated radio and phone (see Simulation/).
using Windows.Storage.Streams;

namespace Windows.Security.Cryptography
{
    public static class CryptographicBuffer
    {
        public static void CopyToByteArray(IBuffer buffer, out byte[] value)
        {
            value = buffer == null ? null : (byte[])((ByteBuffer)buffer).Bytes.Clone();
        }
    }
}
