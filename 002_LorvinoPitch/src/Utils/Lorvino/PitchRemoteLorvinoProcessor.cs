/*
 * Adjusts how remote cards become local descriptors. After the base update or creation, both Hash
 * and UploadedHash are set from the remote PitchHash, and an update also copies the remote
 * modification time when it differs. Adding a descriptor replaces the base add with the store call
 * that saves the descriptor together with a default coedit session state built from its hash. The
 * store is kept under its Pitch interface so that this call is reachable.
 */
using System.Threading.Tasks;
using Lorvino.Pitch.Interfaces.Lorvino;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Lorvino;

namespace Lorvino.Pitch.Utils.Lorvino
{
    public class PitchRemoteLorvinoProcessor : RemoteLorvinoProcessor
    {
        private readonly IPitchLorvinoStore lorvinoStore;

        public PitchRemoteLorvinoProcessor(
            IPitchLorvinoStore lorvinoStore, 
            ILorvinoDescriptorFilter lorvinoDescriptorFilter,
            IChildWindowStatusMonitor childWindowStatusMonitor,
            ISyncCommandList syncCommandList, 
            ILorvinoDescriptorFactory lorvinoDescriptorFactory)
            : base(lorvinoStore, lorvinoDescriptorFilter, childWindowStatusMonitor, syncCommandList,
                lorvinoDescriptorFactory)
        {
            this.lorvinoStore = lorvinoStore;
        }

        public override void UpdateLorvinoDescriptor(RemoteLorvino remoteLorvino, LorvinoDescriptor lorvinoDescriptor)
        {
            // The base update runs first, so the timestamp and hash assignments below override
            // whatever it set for those fields.
            base.UpdateLorvinoDescriptor(remoteLorvino, lorvinoDescriptor);

            // The comparison skips the assignment when the times already match; either way the
            // final value is the remote time.
            if (lorvinoDescriptor.LastModifiedAt != remoteLorvino.ModifiedAt)
            {
                lorvinoDescriptor.LastModifiedAt = remoteLorvino.ModifiedAt;
            }
            // Both hashes are assigned unconditionally from the same PitchHash, so they are equal
            // after every update.
            lorvinoDescriptor.Hash = remoteLorvino.PitchHash;
            lorvinoDescriptor.UploadedHash = remoteLorvino.PitchHash;
        }

        public override LorvinoDescriptor CreateNewLorvinoDescriptor(RemoteLorvino remoteLorvino, JalleRio.Windows.Common.Models.Lid lid)
        {
            var lorvinoDescriptor = base.CreateNewLorvinoDescriptor(remoteLorvino, lid);
            // As in the update path, a newly created descriptor starts with Hash and UploadedHash
            // both equal to the remote PitchHash.
            lorvinoDescriptor.Hash = remoteLorvino.PitchHash;
            lorvinoDescriptor.UploadedHash = remoteLorvino.PitchHash;
            return lorvinoDescriptor;
        }

        public override async Task AddLorvinoDescriptorAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            // The store call's bool result is discarded, so a failed descriptor or state save does
            // not surface from this method.
            await lorvinoStore.AddLorvinoDescriptorWithDefaultCoeditSessionStateAsync(lorvinoDescriptor);
        }
    }
}
