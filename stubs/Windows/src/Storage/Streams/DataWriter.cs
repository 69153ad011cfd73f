// Stand-in for the WinRT Bluetooth LE API (Windows.winmd), which exists only on Windows: it carries
// the members that 003_LorvinoBluetooth calls, over a simulated radio and phone (see Simulation/).
using System;
using System.IO;

namespace Windows.Storage.Streams
{
    public sealed class DataWriter : IDisposable
    {
        private MemoryStream stream = new MemoryStream();

        public void WriteBytes(byte[] value)
        {
            stream.Write(value, 0, value.Length);
        }

        /// <summary>
        /// Hands out what was written so far and starts an empty buffer.
        /// </summary>
        public IBuffer DetachBuffer()
        {
            var buffer = new ByteBuffer(stream.ToArray());
            stream = new MemoryStream();
            return buffer;
        }

        public void Dispose()
        {
            stream.Dispose();
        }
    }
}
