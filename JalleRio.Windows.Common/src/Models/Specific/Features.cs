namespace JalleRio.Windows.Common.Models.Specific
{
    /// <summary>
    /// The Pitch features a licence grants.
    /// </summary>
    public class Features
    {
        public bool IsPitchCreate { get; set; }

        public bool CanInviteForPitchComment { get; set; }

        /// <summary>
        /// Presenting live to a remote audience.
        /// </summary>
        public bool CanRemotePresent { get; set; }

        public bool CanViewPitchAnalytics { get; set; }
    }
}
