/*
 * Reports whether an export file was written, as one flag: the bool constructor sets it directly,
 * while the error constructor always marks the export as failed.
 */
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// Whether an export file was written.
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
        }

        public bool IsSuccessful { get; }
    }
}
