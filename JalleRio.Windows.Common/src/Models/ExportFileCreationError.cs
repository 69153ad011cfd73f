/*
 * The reasons creating an export file can fail; Unknown is the only one.
 */
namespace JalleRio.Windows.Common.Models
{
    public enum ExportFileCreationError
    {
        Unknown
    }
}
