/*
 * Offers PDF export as always available and hands the export itself to the Pitch view manager,
 * which opens the PDF export window for the given lorvino; no file is written here. A context-menu
 * selection is recorded on its own as a structured click log entry.
 */
using JetBrains.Annotations;
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces.IO;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Lorvino;

namespace Lorvino.Pitch.Utils.IO
{
    public class PitchPdfFileExporter :
        LoggingFunctionalityBase,
        IPdfFileExporter
    {
        private readonly IStructuredLogging structuredLogging;
        private readonly IPitchViewManager pitchViewManager;

        public PitchPdfFileExporter(
            IStructuredLogging structuredLogging,
            IPitchViewManager pitchViewManager) : base(structuredLogging)
        {
            this.structuredLogging = structuredLogging;
            this.pitchViewManager = pitchViewManager;
        }

        public bool IsAvailable => true;

        public void LogSelectedFromContextMenu(LorvinoDescriptor lorvinoDescriptor)
        {
            // Logs a UI-triggered menu click tagged with the export feature and the lorvino ids.
            // It does not depend on ExportToPdf being called.
            this.structuredLogging.CreateLogEntry(ActionLogFieldValues.Click, ObjectLogFieldValues.Menu, TriggerLogFieldValues.Ui)
                .WithFeature(FeatureLogFieldValues.Export)
                .WithLorvinoIds(lorvinoDescriptor)
                .Log();
        }

        public void ExportToPdf(LorvinoDescriptor lorvinoDescriptor)
        {
            this.pitchViewManager.OpenPdfExportWindow(lorvinoDescriptor);
        }
    }
}
