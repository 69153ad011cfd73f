namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// A media asset found in a parsed presentation.
    /// </summary>
    public class MediaAsset
    {
        public MediaAssetKind Kind { get; set; }

        /// <summary>
        /// Null for an asset that was never uploaded.
        /// </summary>
        public string OnlineAssetId { get; set; }

        public string OnlineAssetUrl { get; set; }
    }
}
