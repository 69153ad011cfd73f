/*
 * Relays PDF export start, progress and result from the page to the editor view model.
 */
#region

using System;
using System.Threading.Tasks;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Cef.Generated;

#endregion

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
    public class PdfProvider : EditorServiceProviderBase, IPdfProvider
    {
        public Task PdfExportCompleted(PdfExportResult result)
        {
            // An empty or whitespace error means success, and pdfData is then base64-decoded into
            // the file bytes; otherwise the error text is reported.
            if (string.IsNullOrWhiteSpace(result.error))
            {
                EditorViewModel.SetPdfExportFinished(Convert.FromBase64String(result.pdfData));
            }
            else
            {
                EditorViewModel.SetPdfExportError(result.error);
            }

            return DummyTask;
        }

        public Task PdfExportInitialized()
        {
            EditorViewModel.SetPdfExportInitialized();
            return DummyTask;
        }

        public Task PdfExportProgress(int pagesProcessed, int pagesTotal)
        {
            // Counts pass through as given, for example 3 of 12 pages.
            EditorViewModel.SetPdfExportProgress(pagesProcessed, pagesTotal);
            return DummyTask;
        }
    }
}
