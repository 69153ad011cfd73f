using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    public interface ILorvinoCopier
    {
        /// <summary>
        /// Makes a local copy of the presentation and returns the copy's descriptor.
        /// </summary>
        Task<LorvinoDescriptor> MakeACopyAsync(LorvinoDescriptor lorvinoDescriptor);
    }
}
