namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// An uploaded media file as the presentation XML and the editor page refer to it.
    /// </summary>
    public class UploadMediaEntity
    {
        /// <summary>
        /// The online asset id of the file.
        /// </summary>
        public string ResourceId { get; set; }

        public string Url { get; set; }

        public string FileName { get; set; }
    }
}
