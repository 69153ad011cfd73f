using System.Threading.Tasks;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.IO
{
    public interface IPezFileExporter : IFunctionality, ILoggingFunctionality
    {
        Task ExportToPezAsync(LorvinoDescriptor lorvinoDescriptor);
    }
}
