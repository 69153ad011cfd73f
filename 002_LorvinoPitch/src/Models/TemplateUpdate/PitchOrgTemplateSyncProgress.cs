namespace Lorvino.Pitch.Models.TemplateUpdate
{
    /// <summary>
    /// Used to calculate and accumulate the progress of the templates' download/sync, and also links big discrete tasks by using fixed percentages.
    /// </summary>
    public struct PitchOrgTemplateSyncProgress
    {
        /// <summary>
        /// Indicates how many templates have already been downloaded or updated
        /// </summary>
        public int NumberOfAlreadyDownloadedTemplates { get; set; }

        /// <summary>
        /// Indicates how many templates need to be updated or downloaded
        /// </summary>
        public int NumberOfTemplatesToDownload { get; set; }

        /// <summary>
        /// Indicates the actual progress. Usually NumberOfAlreadyDownloadedTemplates/NumberOfTemplatesToDownload but it does not have to
        /// </summary>
        public double DetailedProgress { get; set; }
    }
}
