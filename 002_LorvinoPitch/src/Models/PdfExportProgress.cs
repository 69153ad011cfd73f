/*
 * Reports PDF export progress in one of four forms, one per constructor: initializing, page
 * counts, an error message or the finished bytes. Properties not set by the chosen constructor
 * keep their defaults of false, zero or null.
 */
namespace Lorvino.Pitch.Models
{
    public class PdfExportProgress
    {
        public PdfExportProgress(bool isInitializing)
        {
            IsInitializing = isInitializing;
        }

        public PdfExportProgress(int processedPages, int totalPages)
        {
            PagesProcessed = processedPages;
            PagesTotal = totalPages;
        }

        public PdfExportProgress(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public PdfExportProgress(byte[] pdfResult)
        {
            PdfResult = pdfResult;
        }

        public bool IsInitializing { get; }

        public int PagesProcessed { get; }

        public int PagesTotal { get; }

        public string ErrorMessage { get; }

        public byte[] PdfResult { get; }
    }
}
