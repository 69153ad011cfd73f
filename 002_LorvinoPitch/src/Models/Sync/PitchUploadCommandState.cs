using System.Collections.Generic;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Pdom;
using JalleRio.Windows.Core.Models.Sync;

namespace Lorvino.Pitch.Models.Sync
{
    /// <summary>
    /// Collects information about state around the upload, in order to facilitate retries & resuming & report progress.
    /// Public properties are for serialization, while public methods hide the implementation details
    /// </summary>
    public class PitchUploadCommandState : UploadCommandState
    {
        /// <summary>
        /// If this is set (using e.g. SetUploadDecisionToForceDownload), CoeditServer will be asked to upload document
        /// without syncinfo, therefore server will return the whole document with its most recent change
        /// </summary>
        public bool ForceDownloadLorvino { get; set; }

        /// <summary>
        /// If this is set, this is the document which will be uploaded, if needed
        /// </summary>
        public PdomObject PdomObject { get; set; }

        /// <summary>
        /// This will always be the full list of media entity that needs to be downloaded, rather than the leftover ones
        /// </summary>
        public IList<MediaEntity> MediaEntitiesToDownload { get; set; }

        /// <summary>
        /// Tells whether the commit was successful and partial document was merged on the server
        /// </summary>
        public bool IsCoeditMergeSucceded { get; set; }

        /// <summary>
        /// SyncInfo of the commit's merge result, received from the server
        /// </summary>
        public string SyncInfoFromCoeditServer { get; set; }

        /// <summary>
        /// Hash of the merge result document at the time of the successful commit, received from the server
        /// </summary>
        public string HashFromCoeditServer { get; set; }
    }
}
