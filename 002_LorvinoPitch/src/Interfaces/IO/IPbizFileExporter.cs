/*
 * Asynchronous pbiz export that takes only a descriptor; there is no path parameter, so the
 * implementation picks the destination.
 */
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Models.Lorvino;
using System.Threading.Tasks;

namespace Lorvino.Pitch.Interfaces.IO
{
    public interface IPbizFileExporter : IFunctionality
    {
        Task ExportToPbizAsync(LorvinoDescriptor lorvinoDescriptor);
    }
}
