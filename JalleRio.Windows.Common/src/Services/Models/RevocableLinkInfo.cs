namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// A view link of a presentation that its owner can revoke.
    /// </summary>
    public class RevocableLinkInfo
    {
        public string LinkId { get; set; }

        public string Name { get; set; }

        public bool VisibleOnAnalytics { get; set; }

        public bool ViewerIdentificationRequired { get; set; }

        /// <summary>
        /// The creation time as the backend writes it.
        /// </summary>
        public string CreatedAt { get; set; }
    }
}
