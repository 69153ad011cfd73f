using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Sync
{
    /// <summary>
    /// One synchronization of one presentation with the server (upload or download).
    /// </summary>
    public interface ISyncCommand
    {
        LorvinoDescriptor LorvinoDescriptor { get; }

        Task RunSyncProcessAsync();
    }
}
