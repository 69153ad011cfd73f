using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Models;
using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// An online presentation as the backend returns it when one is created.
    /// </summary>
    public class RemoteLorvinoV4
    {
        [JsonConverter(typeof(IdentifierJsonConverter))]
        public Oid Oid { get; set; }

        /// <summary>
        /// Null when the backend has made no previews yet.
        /// </summary>
        public RemoteLorvinoPreviewUrls PreviewUrls { get; set; }

        /// <summary>
        /// "private", "public" or "discoverable".
        /// </summary>
        public string Privacy { get; set; }

        /// <summary>
        /// Privacy as the desktop keeps it; Unknown for a missing or unrecognised value.
        /// </summary>
        public DesktopPrivacyLevel GetPrivacyLevel()
        {
            switch (Privacy?.ToLowerInvariant())
            {
                case "private":
                    return DesktopPrivacyLevel.OnlyLorvinoOwner;
                case "public":
                    return DesktopPrivacyLevel.Public;
                case "discoverable":
                    return DesktopPrivacyLevel.Discoverable;
                default:
                    return DesktopPrivacyLevel.Unknown;
            }
        }
    }
}
