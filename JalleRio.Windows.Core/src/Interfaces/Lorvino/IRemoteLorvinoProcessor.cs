using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Brings the presentations of the user's online folders into the local store.
    /// </summary>
    public interface IRemoteLorvinoProcessor
    {
        void UpdateLorvinoDescriptor(RemoteLorvino remoteLorvino, LorvinoDescriptor lorvinoDescriptor);

        LorvinoDescriptor CreateNewLorvinoDescriptor(RemoteLorvino remoteLorvino, Lid lid);

        Task AddLorvinoDescriptorAsync(LorvinoDescriptor lorvinoDescriptor);
    }
}
