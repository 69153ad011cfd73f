namespace JalleRio.Windows.Core.Models.Lorvino
{
    /// <summary>
    /// A file the editor asked to upload as media.
    /// </summary>
    public class UploadFileDescriptor
    {
        public UploadFileDescriptor(string filePath, bool isTemporaryFile, string originalFileName)
        {
            FilePath = filePath;
            IsTemporaryFile = isTemporaryFile;
            OriginalFileName = originalFileName;
        }

        /// <summary>
        /// Where the file's bytes are now.
        /// </summary>
        public string FilePath { get; }

        /// <summary>
        /// True when <see cref="FilePath"/> is a copy the program made, to be deleted after use.
        /// </summary>
        public bool IsTemporaryFile { get; }

        /// <summary>
        /// The file's original name (or path); its extension gives the media type.
        /// </summary>
        public string OriginalFileName { get; }
    }
}
