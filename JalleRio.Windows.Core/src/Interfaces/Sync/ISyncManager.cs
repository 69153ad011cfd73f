using System;

namespace JalleRio.Windows.Core.Interfaces.Sync
{
    /// <summary>
    /// Runs the synchronization of the presentations with the server.
    /// </summary>
    public interface ISyncManager
    {
        /// <summary>
        /// Emits true when a synchronization starts and false when it ends.
        /// </summary>
        IObservable<bool> SyncStatusChanged { get; }

        /// <summary>
        /// Runs the command before the queued ones.
        /// </summary>
        void AddPriorityCommand(ISyncCommand command);

        /// <summary>
        /// Starts a synchronization of all presentations.
        /// </summary>
        void PerformSynchronization();
    }
}
