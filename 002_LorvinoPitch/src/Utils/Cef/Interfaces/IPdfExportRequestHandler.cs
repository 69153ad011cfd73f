using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using Lorvino.Pitch.Interfaces;

namespace Lorvino.Pitch.Utils.Cef.Interfaces
{
    /// <summary>
    /// Request handler of the browser that renders a presentation for the PDF export.
    /// </summary>
    public interface IPdfExportRequestHandler : IEditorCefRequestHandler<IPitchEditorViewModel>
    {
    }
}
