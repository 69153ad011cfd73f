using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.IO
{
    public interface IPdfFileExporter : IFunctionality, ILoggingFunctionality
    {
        /// <summary>
        /// Opens the PDF export window of the presentation.
        /// </summary>
        void ExportToPdf(LorvinoDescriptor lorvinoDescriptor);
    }
}
