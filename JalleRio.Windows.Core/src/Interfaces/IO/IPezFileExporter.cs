/*
 * An export feature that reports availability and logs context-menu selection.
 */
using JalleRio.Windows.Core.Interfaces.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.IO
{
    public interface IPezFileExporter : IFunctionality, ILoggingFunctionality
    {
    }
}
