namespace JalleRio.Windows.Common.Services.Models
{
    public class RemoteLorvinoPreviewUrls
    {
        /// <summary>
        /// The larger overview image, used as the presentation's thumbnail.
        /// </summary>
        public string LargerOverview { get; set; }
    }
}
