namespace JalleRio.Windows.Common.Interfaces
{
    public interface ICompressionLibrary
    {
        /// <summary>
        /// Starts an empty archive; <paramref name="compress"/> false stores the entries as they
        /// are.
        /// </summary>
        IZipFile CreateZipFile(bool compress);

        /// <summary>
        /// The text's UTF-8 bytes in zlib format (RFC 1950), as base64.
        /// </summary>
        string CompressWithZlibAndConvertToBase64(string text);
    }
}
