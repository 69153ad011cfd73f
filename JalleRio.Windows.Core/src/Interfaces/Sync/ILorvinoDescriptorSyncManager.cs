using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Sync
{
    public interface ILorvinoDescriptorSyncManager
    {
        /// <summary>
        /// Gives the online presentation the local presentation's title.
        /// </summary>
        Task RenameRemoteLorvinoAsync(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// Deletes the online presentation (for a shared one: leaves it); false when the server
        /// refused or could not be reached.
        /// </summary>
        Task<bool> DeleteRemoteLorvinoAsync(LorvinoDescriptor lorvinoDescriptor);
    }
}
