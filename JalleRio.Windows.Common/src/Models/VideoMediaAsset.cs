namespace JalleRio.Windows.Common.Models
{
    public class VideoMediaAsset : MediaAsset
    {
        /// <summary>
        /// Null or empty when the video has no thumbnail.
        /// </summary>
        public string OnlineThumbnailUrl { get; set; }
    }
}
