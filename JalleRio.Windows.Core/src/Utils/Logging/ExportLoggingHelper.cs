using JalleRio.Windows.Core.Interfaces.Logging;

namespace JalleRio.Windows.Core.Utils.Logging
{
    /// <summary>
    /// No export event is logged through it.
    /// </summary>
    public class ExportLoggingHelper : IExportLoggingHelper
    {
    }
}
