namespace JalleRio.Windows.Common.Services.Models.Coedit
{
    /// <summary>
    /// The coedit server's answer to a presentation XML it was sent to merge.
    /// </summary>
    public class CoeditUploadResult
    {
        /// <summary>
        /// True when the local changes were merged into the server's copy.
        /// </summary>
        public bool IsSuccessful { get; set; }

        /// <summary>
        /// The server's XML after the merge.
        /// </summary>
        public string LorvinoXml { get; set; }

        /// <summary>
        /// The content hash of LorvinoXml.
        /// </summary>
        public string Hash { get; set; }

        /// <summary>
        /// Identifies the merged state; the next upload sends it back.
        /// </summary>
        public string SyncInfo { get; set; }
    }
}
