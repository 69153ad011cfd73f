/*
 * PDF export error kind; None is 0 and therefore the default value.
 */
namespace Lorvino.Pitch.Models.Enums
{
    public enum PdfExportErrorType
    {
        None,
        ExportFailed,
        SaveFailed
    }
}
