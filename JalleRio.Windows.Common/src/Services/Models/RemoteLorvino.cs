using System;

namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// A presentation of the user's online list.
    /// </summary>
    public class RemoteLorvino
    {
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
