using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Turns the presentations of the user's online list into local descriptors.
    /// </summary>
    public abstract class RemoteLorvinoProcessor : IRemoteLorvinoProcessor
    {
        private readonly ILorvinoStore lorvinoStore;
        private readonly ILorvinoDescriptorFactory lorvinoDescriptorFactory;

        protected RemoteLorvinoProcessor(
            ILorvinoStore lorvinoStore,
            ILorvinoDescriptorFilter lorvinoDescriptorFilter,
            IChildWindowStatusMonitor childWindowStatusMonitor,
            ISyncCommandList syncCommandList,
            ILorvinoDescriptorFactory lorvinoDescriptorFactory)
        {
            this.lorvinoStore = lorvinoStore;
            this.lorvinoDescriptorFactory = lorvinoDescriptorFactory;
        }

        /// <summary>
        /// Takes the online identity, owner and rights, and remembers when the online copy last
        /// changed. A renamed local presentation keeps its title until the rename is uploaded.
        /// </summary>
        public virtual void UpdateLorvinoDescriptor(RemoteLorvino remoteLorvino, LorvinoDescriptor lorvinoDescriptor)
        {
            lorvinoDescriptor.Oid = remoteLorvino.Oid;
            lorvinoDescriptor.OwnerId = remoteLorvino.OwnerId;
            lorvinoDescriptor.CanEdit = remoteLorvino.CanEdit;
            if (!lorvinoDescriptor.IsRenamed && remoteLorvino.Title != null)
            {
                lorvinoDescriptor.Title = remoteLorvino.Title;
            }

            lorvinoDescriptor.OnlineLastModifiedAt = remoteLorvino.ModifiedAt;
            lorvinoDescriptor.IsLorvinoDescriptorDownloadedFromServer = true;
        }

        /// <summary>
        /// A descriptor for an online presentation that is not on this computer yet (its content
        /// is downloaded when it is opened).
        /// </summary>
        public virtual LorvinoDescriptor CreateNewLorvinoDescriptor(RemoteLorvino remoteLorvino, Lid lid)
        {
            var lorvinoDescriptor = lorvinoDescriptorFactory.CreateLocal(lid);
            UpdateLorvinoDescriptor(remoteLorvino, lorvinoDescriptor);
            lorvinoDescriptor.LastModifiedAt = remoteLorvino.ModifiedAt;
            lorvinoDescriptor.IsDownloaded = false;
            return lorvinoDescriptor;
        }

        public virtual Task AddLorvinoDescriptorAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            return lorvinoStore.SaveLorvinoDescriptorAsync(lorvinoDescriptor);
        }
    }
}
