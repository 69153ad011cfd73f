/*
 * An optional feature that acts on a presentation's privacy setting asynchronously.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    public interface ILorvinoPrivacyFunctionality : IFunctionality
    {
        Task PrivacySettingAsync(LorvinoDescriptor lorvinoDescriptor);
    }
}
