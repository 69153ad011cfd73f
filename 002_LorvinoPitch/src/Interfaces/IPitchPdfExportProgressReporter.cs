/*
 * Connects PDF export to its engine: StartPdfExport returns a progress stream, the Set methods
 * report initialization, page progress, the finished bytes or an error, and IsPdfEngineInitialized
 * streams engine readiness.
 */
using System;
using Caliburn.Micro;
using Lorvino.Pitch.Models;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchPdfExportProgressReporter
    {
        void SetPdfExportProgress(int pagesProcessed, int pagesTotal);

        void SetPdfExportInitialized();

        void SetPdfExportFinished(byte[] result);

        void SetPdfExportError(string errorMessage);

        IObservable<PdfExportProgress> StartPdfExport(bool linesVisible);

        IObservable<bool> IsPdfEngineInitialized { get; }
    }
}
