/*
 * Adapts the base copier so that a plain copy request goes through the synced-copy path. It adds
 * an overload that also stores a coedit session state for the new copy. The Pitch store is kept as
 * a typed field in addition to being passed to the base, so the extra save can call
 * SaveLorvinoCoeditSessionStateAsync.
 */
using System;
using System.Threading.Tasks;
using Lorvino.Pitch.Interfaces.Lorvino;
using Lorvino.Pitch.Models;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Pitch.Utils.Lorvino
{
    public class PitchLorvinoCopier : LorvinoCopier, IPitchLorvinoCopier
    {
        private readonly IPitchLorvinoStore lorvinoStore;

        public PitchLorvinoCopier(IHomeScreenLoggingHelper homeScreenLoggingHelper, IPitchLorvinoStore lorvinoStore,
            ILorvinoFilterProvider lorvinoFilterProvider, ILorvinoListViewModel lorvinoListViewModel, ISyncManager syncManager,
            ITranslationManager translationManager, IStructuredLogging structuredLogging)
            : base(homeScreenLoggingHelper, lorvinoStore, lorvinoFilterProvider, lorvinoListViewModel, syncManager,
                translationManager, structuredLogging) {
            this.lorvinoStore = lorvinoStore;
        }

        /// <summary>
        /// Every copy made through this override takes the one-argument synced-copy path, so plain
        /// copies and synced copies share one route.
        /// </summary>
        public override async Task<LorvinoDescriptor> MakeACopyAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            return await MakeASyncedCopyAsync(lorvinoDescriptor);
        }

        /// <summary>
        /// Delegates the copy itself to the three-argument overload, passing the title and content
        /// through unchanged. The result is the same descriptor that overload returns.
        /// </summary>
        public async Task<LorvinoDescriptor> MakeASyncedCopyAsync(LorvinoDescriptor lorvinoDescriptor, string lorvinoTitle, string lorvinoXml, PitchLorvinoCoeditSessionState coeditSessionStateToSave)
        {
            LorvinoDescriptor copyOf = await MakeASyncedCopyAsync(lorvinoDescriptor, lorvinoTitle, lorvinoXml);
            // The session state is saved under the copy's Lid only when a copy was produced and a
            // state was supplied. A null copy is returned with nothing saved. A null state yields
            // a copy with no saved session state.
            if (copyOf != null && coeditSessionStateToSave != null)
            {
                await lorvinoStore.SaveLorvinoCoeditSessionStateAsync(copyOf.Lid, coeditSessionStateToSave);
            }

            return copyOf;
        }
    }
}
