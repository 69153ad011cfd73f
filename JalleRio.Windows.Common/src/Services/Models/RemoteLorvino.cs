using System;
using JalleRio.Windows.Common.Models;
using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// A presentation of the user's online list.
    /// </summary>
    public class RemoteLorvino
    {
        [JsonConverter(typeof(IdentifierJsonConverter))]
        public Oid Oid { get; set; }

        [JsonConverter(typeof(IdentifierJsonConverter))]
        public UserId OwnerId { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Whether the user may edit it (owner or editor collaborator).
        /// </summary>
        public bool CanEdit { get; set; }

        /// <summary>
        /// The content hash of the online copy.
        /// </summary>
        public string PitchHash { get; set; }

        /// <summary>
        /// Budapest local time, as the backend writes it.
        /// </summary>
        public DateTime ModifiedAt { get; set; }
    }
}
