namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// A video played from YouTube: only its thumbnail is a file of its own.
    /// </summary>
    public class YouTubeVideoMediaAsset : VideoMediaAsset
    {
    }
}
