using System;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    public interface IAutoUpdateManager
    {
        /// <summary>
        /// Emits true when an update starts and false when it ends.
        /// </summary>
        IObservable<bool> IsUpdateInProgressChanged { get; }

        /// <summary>
        /// The progress of the update being downloaded and installed.
        /// </summary>
        IObservable<ApplicationUpdateProgress> UpdateProgressChanged { get; }

        /// <summary>
        /// Starts the background updates when they are enabled.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Checks for an update on the user's request and installs it with a dialog.
        /// </summary>
        Task StartManualUpdateProcessAsync(UpdateStartedFrom startedFrom, CancellationToken cancellationToken = default(CancellationToken));
    }
}
