using System;
using System.Threading;
using JalleRio.Windows.Core.Models.Enums;

namespace JalleRio.Windows.Desktop.Utils.Update
{
    /// <summary>
    /// One run of checking for, downloading and installing an update.
    /// </summary>
    public abstract class UpdateSessionState : IDisposable
    {
        /// <param name="startedFrom">Where the user started it; null for a background update.</param>
        protected UpdateSessionState(string sessionId, UpdateStartedFrom? startedFrom, CancellationToken cancellationToken)
        {
            SessionId = sessionId;
            CancellationToken = cancellationToken;
        }

        public string SessionId { get; }

        public CancellationToken CancellationToken { get; }

        /// <summary>
        /// The version being updated to; null until an update has been found.
        /// </summary>
        public abstract Version UpdateVersion { get; }

        public abstract void Dispose();
    }
}
