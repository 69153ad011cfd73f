/*
 * Ids to delete online are collected in one set shared by the callers and the reconnect handler,
 * and either of them can start a removal pass. A pass copies and empties the set under the lock,
 * then deletes the ids one at a time. Each id whose delete returned false or threw goes back into
 * the set to wait for a later pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Lorvino;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Deletes online presentations that were created for nothing (a failed first upload or save):
    /// at once when online, otherwise, or when the server could not do it, again each time the
    /// connection comes back.
    /// </summary>
    public class UnneededRemoteLorvinoRemover : IUnneededRemoteLorvinoRemover, IDisposable
    {
        private readonly object gate = new object();
        /// <summary>
        /// Being a set, adding the same oid twice still queues only one delete. The gate guards it
        /// because adds and passes can run on different threads.
        /// </summary>
        private readonly HashSet<Oid> pending = new HashSet<Oid>();
        private readonly ILorvinoService lorvinoService;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly IDiagnosticsLoggingHelper diagnosticsLoggingHelper;
        private readonly IDisposable reconnectSubscription;

        public UnneededRemoteLorvinoRemover(ILorvinoService lorvinoService, IConnectionHealthChecker connectionHealthChecker,
            IDiagnosticsLoggingHelper diagnosticsLoggingHelper)
        {
            this.lorvinoService = lorvinoService;
            this.connectionHealthChecker = connectionHealthChecker;
            this.diagnosticsLoggingHelper = diagnosticsLoggingHelper;
            // The subscription is kept only so that Dispose can stop reconnects from starting
            // passes; ids still waiting at that point stay in the set.
            reconnectSubscription = connectionHealthChecker.StatusChanged.Subscribe(isOnline =>
            {
                if (isOnline)
                {
                    // The pass is started and not awaited, so the status notification returns at
                    // once.
                    RemovePendingAsync().Forget();
                }
            });
        }

        public void AddUnneededRemoteLorvino(Oid oid)
        {
            if (!oid.IsValid())
            {
                return;
            }

            lock (gate)
            {
                pending.Add(oid);
            }

            // When offline, the id just waits in the set for the reconnect handler to start a
            // pass.
            if (connectionHealthChecker.IsOnline)
            {
                RemovePendingAsync().Forget();
            }
        }

        public void Dispose()
        {
            reconnectSubscription.Dispose();
        }

        private async Task RemovePendingAsync()
        {
            List<Oid> oids;
            // Copying and clearing in one locked step means ids added during the awaits below go
            // into the set for a later pass and do not change the list being looped over.
            lock (gate)
            {
                oids = pending.ToList();
                pending.Clear();
            }

            foreach (var oid in oids)
            {
                // This stays false when the call throws, so an exception and a false result both
                // put the id back.
                var deleted = false;
                try
                {
                    deleted = await lorvinoService.DeleteRemoteLorvinoAsync(oid);
                }
                catch (Exception e)
                {
                    diagnosticsLoggingHelper.LogException(e);
                }

                if (!deleted)
                {
                    lock (gate)
                    {
                        // No new pass starts here: the id is tried again at the next reconnect, or
                        // at the next add made while online.
                        pending.Add(oid);
                    }
                }
            }
        }
    }
}
