namespace JalleRio.Windows.Common.Core.Models
{
    /// <summary>
    /// Who can see a presentation online, as the desktop keeps it.
    /// </summary>
    public enum DesktopPrivacyLevel
    {
        /// <summary>
        /// The presentation has no online copy.
        /// </summary>
        Undefined,

        /// <summary>
        /// The online copy's level is not known.
        /// </summary>
        Unknown,

        OnlyLorvinoOwner,
        Public,
        Discoverable
    }
}
