namespace JalleRio.Windows.Common.Core.Models
{
    /// <summary>
    /// The privacy levels the privacy dialog offers for an online presentation.
    /// </summary>
    public enum OnlinePrivacyLevels
    {
        Private,
        Public
    }
}
