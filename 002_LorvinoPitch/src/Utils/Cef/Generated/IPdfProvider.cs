/*
 * Receives PDF export notifications: initialization, progress given as pages processed out of
 * pages total, and completion carrying a PdfExportResult.
 */
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Interfaces;
using Newtonsoft.Json;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public interface IPdfProvider : IEditorServiceProviderBase
    {
        Task PdfExportCompleted(PdfExportResult result);
        Task PdfExportInitialized();
        Task PdfExportProgress(int pagesProcessed, int pagesTotal);
    }
}
