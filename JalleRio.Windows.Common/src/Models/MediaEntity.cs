namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// A media file a presentation refers to, as the media manager builds it from its URL.
    /// </summary>
    public class MediaEntity
    {
        /// <summary>
        /// The URL the presentation uses for the file.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// The URL in one canonical form, so different spellings of one file compare equal.
        /// </summary>
        public string UnifiedUrl { get; set; }

        /// <summary>
        /// The name of the file in the local media library.
        /// </summary>
        public string FileName { get; set; }

        public MediaState MediaState { get; set; }

        /// <summary>
        /// The reference that is written back into the presentation once the file is uploaded;
        /// the caller sets its ResourceId.
        /// </summary>
        public UploadMediaEntity ToUploadMediaEntity()
        {
            return new UploadMediaEntity
            {
                Url = Url,
                FileName = FileName
            };
        }
    }
}
