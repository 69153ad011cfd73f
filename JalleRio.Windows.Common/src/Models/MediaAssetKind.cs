namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// What a media asset of a presentation is. External assets (e.g. YouTube videos) and unknown
    /// ones are never uploaded.
    /// </summary>
    public enum MediaAssetKind
    {
        Unknown,
        Image,
        Video,
        Pdf,
        ExternalAsset
    }
}
