using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// Whether an export file was written, and if not, why.
    /// </summary>
    public class ExportFileCreationResult
    {
        public ExportFileCreationResult(bool isSuccessful)
        {
            IsSuccessful = isSuccessful;
        }

        public ExportFileCreationResult(ExportFileCreationError error)
        {
            IsSuccessful = false;
            Error = error;
        }

        public bool IsSuccessful { get; }

        /// <summary>
        /// Null when the file was written.
        /// </summary>
        public ExportFileCreationError? Error { get; }
    }
}
