/*
 * Result of a PDF export: an error text or the PDF data as a string.
 */
namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public class PdfExportResult
    {
        public string error;
        public string pdfData;
    }
}
