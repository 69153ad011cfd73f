using System.Collections.Generic;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Looks up and filters the stored presentations.
    /// </summary>
    public interface ILorvinoDescriptorFilter
    {
        bool IsLorvinoVisible(LorvinoDescriptor lorvinoDescriptor, LorvinoFilter filter);

        /// <summary>
        /// The presentation with the given online id, or null.
        /// </summary>
        LorvinoDescriptor GetLorvinoDescriptorByOid(Oid oid);

        IEnumerable<LorvinoDescriptor> FindLorvinoDescriptorsByTitleStartWith(string titleStart);
    }
}
