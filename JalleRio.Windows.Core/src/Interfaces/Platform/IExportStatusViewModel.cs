using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// The export progress shown on a presentation's card.
    /// </summary>
    public interface IExportStatusViewModel
    {
        FunctionalityProgressState ExportState { get; set; }
    }
}
