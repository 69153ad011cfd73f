/*
 * Describes one characteristic for marshalling to unmanaged code: a 16-byte identifier, one-byte
 * read, notify and write flags, and whether writes expect a response.
 */
using System.Runtime.InteropServices;

namespace Lorvino.Bluetooth.Model
{
    public enum WriteType
    {
        WithResponse,
        WithoutResponse
    }

    public struct CharacteristicDescriptor
    {
        /// <summary>
        /// Marshalled inline as exactly 16 bytes rather than as a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] identifier;

        [MarshalAs(UnmanagedType.I1)]
        public bool canRead;

        [MarshalAs(UnmanagedType.I1)]
        public bool canNotify;

        [MarshalAs(UnmanagedType.I1)]
        public bool canWrite;

        public WriteType writeType;
    }
}
