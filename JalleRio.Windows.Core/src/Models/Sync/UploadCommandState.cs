using System.Collections.Generic;
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Core.Models.Sync
{
    /// <summary>
    /// What an upload command has learned and done so far, kept so that a step can be retried or
    /// resumed; product commands add their own fields.
    /// </summary>
    public class UploadCommandState
    {
        /// <summary>
        /// The presentation has no online copy yet, so it is created rather than merged.
        /// </summary>
        public bool LorvinoNotExist { get; set; }

        /// <summary>
        /// The xml being uploaded.
        /// </summary>
        public string LorvinoXml { get; set; }

        /// <summary>
        /// The content hash of <see cref="LorvinoXml"/>.
        /// </summary>
        public string LorvinoXmlHash { get; set; }

        /// <summary>
        /// The media of the xml that may need uploading.
        /// </summary>
        public IList<UploadMediaEntity> MediaEntitiesToUpload { get; set; } = new List<UploadMediaEntity>();

        /// <summary>
        /// The media uploaded so far, by their key in the xml.
        /// </summary>
        public IDictionary<string, UploadMediaEntity> UploadedMediaEntities { get; set; } = new Dictionary<string, UploadMediaEntity>();
    }
}
