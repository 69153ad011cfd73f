using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Brings the presentations of the user's account into the local store: those the app
    /// supports (<see cref="IRemoteLorvinoFilter"/>) are updated when stored already and added
    /// otherwise, through the <see cref="IRemoteLorvinoProcessor"/>.
    /// </summary>
    public class RemoteLorvinoLoader
    {
        private readonly ILorvinoService lorvinoService;
        private readonly IRemoteLorvinoFilter remoteLorvinoFilter;
        private readonly IRemoteLorvinoProcessor remoteLorvinoProcessor;
        private readonly ILorvinoStore lorvinoStore;

        public RemoteLorvinoLoader(ILorvinoService lorvinoService, IRemoteLorvinoFilter remoteLorvinoFilter,
            IRemoteLorvinoProcessor remoteLorvinoProcessor, ILorvinoStore lorvinoStore)
        {
            this.lorvinoService = lorvinoService;
            this.remoteLorvinoFilter = remoteLorvinoFilter;
            this.remoteLorvinoProcessor = remoteLorvinoProcessor;
            this.lorvinoStore = lorvinoStore;
        }

        /// <summary>
        /// Returns the descriptors added to the store; none when the list could not be fetched.
        /// The store must be a <see cref="LorvinoStore"/>, which hands out the new Lids.
        /// </summary>
        public virtual async Task<IReadOnlyList<LorvinoDescriptor>> LoadAsync()
        {
            var added = new List<LorvinoDescriptor>();
            var remoteLorvinos = await lorvinoService.GetRemoteLorvinosAsync();
            foreach (var remoteLorvino in (remoteLorvinos ?? new RemoteLorvinoInFolder[0]).Where(remoteLorvinoFilter.IsLorvinoSupported))
            {
                var stored = lorvinoStore.LorvinoDescriptors.FirstOrDefault(descriptor => descriptor.Oid == remoteLorvino.Oid);
                if (stored != null)
                {
                    remoteLorvinoProcessor.UpdateLorvinoDescriptor(remoteLorvino, stored);
                    await lorvinoStore.SaveLorvinoDescriptorAsync(stored);
                    continue;
                }

                var descriptor = remoteLorvinoProcessor.CreateNewLorvinoDescriptor(remoteLorvino, ((LorvinoStore)lorvinoStore).GenerateNewUniqueLid());
                descriptor.SchemaVersion = remoteLorvino.Schema;
                await remoteLorvinoProcessor.AddLorvinoDescriptorAsync(descriptor);
                added.Add(descriptor);
            }

            return added;
        }
    }
}
