/*
 * Creates zip archives and compresses text into a Base64 zlib stream. The compressed form is built
 * by hand: a two-byte zlib header, the raw deflate data from DeflateStream, then an Adler-32
 * checksum of the original UTF-8 bytes. Those three parts in that order make a complete zlib
 * stream, so a standard zlib inflater can read the result.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using JalleRio.Windows.Common.Interfaces;

namespace JalleRio.Windows.Common.Utils
{
    public class CompressionLibrary : ICompressionLibrary
    {
        private const uint AdlerModulus = 65521;

        public IZipFile CreateZipFile(bool compress)
        {
            return new ZipArchiveFile(compress);
        }

        public string CompressWithZlibAndConvertToBase64(string text)
        {
            var data = Encoding.UTF8.GetBytes(text);
            using (var output = new MemoryStream())
            {
                // zlib header: deflate with a 32K window, default level (0x789C is a multiple of 31).
                output.WriteByte(0x78);
                output.WriteByte(0x9C);
                // The stream is disposed before the trailer is written, so its final block is
                // flushed first; leaveOpen keeps the output stream usable for the checksum.
                using (var deflate = new DeflateStream(output, CompressionMode.Compress, true))
                {
                    deflate.Write(data, 0, data.Length);
                }

                // The trailer is the Adler-32 checksum of the uncompressed data, big-endian.
                var checksum = Adler32(data);
                output.WriteByte((byte)(checksum >> 24));
                output.WriteByte((byte)(checksum >> 16));
                output.WriteByte((byte)(checksum >> 8));
                output.WriteByte((byte)checksum);
                return Convert.ToBase64String(output.ToArray());
            }
        }

        private static uint Adler32(byte[] data)
        {
            // a counts up from 1 and b sums the running a values, both kept below 65521. For
            // example, the single byte 97 gives a = 98 and b = 98, so the checksum is 0x00620062.
            // Empty input returns 1.
            uint a = 1, b = 0;
            foreach (var value in data)
            {
                a = (a + value) % AdlerModulus;
                b = (b + a) % AdlerModulus;
            }

            return (b << 16) | a;
        }
    }
}
