/*
 * View model for the PDF export child view: Initialize takes the descriptor, AreLinesVisible holds
 * the lines option, Export starts the work, and the progress, started, exporting, finished and
 * error properties expose its state; it also exposes the editor, ShowInExplorer and a dialog
 * stack.
 */
using Caliburn.Micro;
using Lorvino.Pitch.Models;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using Lorvino.Pitch.Models.Enums;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchPdfExportViewModel : IChildViewModel
    {
        LorvinoDescriptor LorvinoDescriptor { get; }

        IPitchEditorViewModel EditorViewModel { get; }

        bool AreLinesVisible { get; set; }

        PdfExportProgress Progress { get; }

        double ProgressValue { get; }

        bool IsExportFinished { get; }

        bool IsExporting { get; }

        bool IsExportStarted { get; }

        bool HasError { get; }

        PdfExportErrorType ErrorMessage { get; }

        void Initialize(LorvinoDescriptor lorvinoDescriptor);

        void Export();

        void ShowInExplorer();

        IDialogStackViewModel DialogStackViewModel { get; }
    }
}
