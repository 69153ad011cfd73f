/*
 * Exports a presentation in portable form into the folder the user selected, for the chosen target
 * types.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    public interface IPortableFunctionality : IFunctionality
    {
        Task ExportToPortable(LorvinoDescriptor lorvinoDescriptor, PortableTargetType targetTypes, string selectedFolder, bool ignoreMissingContents);
    }
}
