namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// Progress of an upload or download.
    /// </summary>
    public class UploadProgress
    {
        public UploadProgress(double progressValue)
        {
            ProgressValue = progressValue;
        }

        /// <summary>
        /// Percent, 0 to 100.
        /// </summary>
        public double ProgressValue { get; }
    }
}
