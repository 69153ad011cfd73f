using JalleRio.Windows.Common.Services.Models.Tokens;

namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// A file the editor inserts that goes to the media upload service.
    /// </summary>
    public class EditorMediaUploadFile
    {
        public EditorMediaUploadFile(string id)
        {
            Id = id;
        }

        public string Id { get; }

        /// <summary>
        /// The local path of the file.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// The file name the user chose, with its extension.
        /// </summary>
        public string Name { get; set; }

        public long Size { get; set; }

        public string MimeType { get; set; }

        public bool IsConversionNeeded { get; set; }

        /// <summary>
        /// The local URL the editor shows the file under until it is uploaded.
        /// </summary>
        public string MediaUrl { get; set; }

        /// <summary>
        /// Set from the upload service's answer to the initialize call; null until then.
        /// </summary>
        public UploadToken UploadToken { get; set; }
    }
}
