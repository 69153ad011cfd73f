/*
 * Extends the generic application updater with a stream announcing available updates and a flag to
 * skip delta updates.
 */
using System;
using System.Threading;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Utils.Update;
using Lorvino.Pitch.Models;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchApplicationUpdater : IApplicationUpdater<PitchUpdateInfo>
    {
        IObservable<PitchUpdateInfo> UpdateAvailableStream { get; }
        
        bool IgnoreDeltaUpdates { get; set; }

        /// <summary>
        /// Hides the base install method with one that takes a cancellation token and reports
        /// progress as a stream of update events.
        /// </summary>
        new IObservable<ApplicationUpdateEvent> InstallUpdateAsync(PitchUpdateInfo updateInfo, CancellationToken cancellationToken);
    }
}
