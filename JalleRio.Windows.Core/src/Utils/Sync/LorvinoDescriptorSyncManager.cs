/*
 * Sends a descriptor's rename or deletion to the backend without letting a failed call throw:
 * TryAsync wraps each service call, logs any exception and turns it into false. Renaming needs a
 * valid Oid and an online connection; otherwise, or when the call fails, the IsRenamed flag stays
 * set, and the descriptor is saved through the store in every case. Deleting calls the service
 * only for a valid Oid and returns true when the Oid is not valid.
 */
using System;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Utils.Sync
{
    /// <summary>
    /// Carries changes of a descriptor to its online presentation through the backend.
    /// </summary>
    public class LorvinoDescriptorSyncManager : ILorvinoDescriptorSyncManager
    {
        private readonly ILorvinoService lorvinoService;
        private readonly ILorvinoStore lorvinoStore;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly IDiagnosticsLoggingHelper diagnosticsLoggingHelper;

        public LorvinoDescriptorSyncManager(ILorvinoService lorvinoService, ILorvinoStore lorvinoStore,
            IConnectionHealthChecker connectionHealthChecker, IDiagnosticsLoggingHelper diagnosticsLoggingHelper)
        {
            this.lorvinoService = lorvinoService;
            this.lorvinoStore = lorvinoStore;
            this.connectionHealthChecker = connectionHealthChecker;
            this.diagnosticsLoggingHelper = diagnosticsLoggingHelper;
        }

        /// <summary>
        /// Renames online when it can; <see cref="LorvinoDescriptor.IsRenamed"/> stays set until
        /// that succeeded, so the online list does not bring the old title back. The descriptor is
        /// stored with its new title either way.
        /// </summary>
        public async Task RenameRemoteLorvinoAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            // The checks short-circuit in order, so the service is called only with a valid Oid
            // while online; a call that throws counts as not renamed.
            if (lorvinoDescriptor.Oid.IsValid() && connectionHealthChecker.IsOnline &&
                await TryAsync(() => lorvinoService.RenameRemoteLorvinoAsync(lorvinoDescriptor.Oid, lorvinoDescriptor.Title)))
            {
                lorvinoDescriptor.IsRenamed = false;
            }

            // Saved after the flag is cleared, so the stored descriptor holds the new title and
            // whether the online rename is still pending.
            await lorvinoStore.SaveLorvinoDescriptorAsync(lorvinoDescriptor);
        }

        public Task<bool> DeleteRemoteLorvinoAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            var oid = lorvinoDescriptor.Oid;
            return oid.IsValid() ? TryAsync(() => lorvinoService.DeleteRemoteLorvinoAsync(oid)) : Task.FromResult(true);
        }

        private async Task<bool> TryAsync(Func<Task<bool>> call)
        {
            try
            {
                return await call();
            }
            catch (Exception e)
            {
                diagnosticsLoggingHelper.LogException(e);
                // Any exception becomes false, so callers only need to check the result.
                return false;
            }
        }
    }
}
