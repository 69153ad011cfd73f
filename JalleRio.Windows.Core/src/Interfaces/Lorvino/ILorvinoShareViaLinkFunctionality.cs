/*
 * An optional feature that shares a presentation through a link, asynchronously.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    public interface ILorvinoShareViaLinkFunctionality : IFunctionality
    {
        Task ShareViaLinkAsync(LorvinoDescriptor lorvinoDescriptor);
    }
}
