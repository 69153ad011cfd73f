using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Common.Pdom
{
    /// <summary>
    /// A parsed presentation XML: what sync and template download need from it.
    /// </summary>
    public class PdomObject
    {
        /// <summary>
        /// The hash of the presentation's content, the same one the server keeps.
        /// </summary>
        public string PitchContentHash { get; set; }

        public MediaAsset[] MediaAssets { get; set; } = new MediaAsset[0];

        public string[] FontFileNames { get; set; } = new string[0];
    }
}
