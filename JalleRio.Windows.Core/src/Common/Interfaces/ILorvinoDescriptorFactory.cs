using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Common.Interfaces
{
    public interface ILorvinoDescriptorFactory
    {
        /// <summary>
        /// A descriptor of a new presentation that exists only locally.
        /// </summary>
        LorvinoDescriptor CreateLocal(Lid lid);
    }
}
