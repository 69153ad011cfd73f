/*
 * Adds to the auto-update manager a stream that publishes update information when an update is
 * available.
 */
using System;
using JalleRio.Windows.Core.Interfaces.Platform;
using Lorvino.Pitch.Models;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchAutoUpdateManager : IAutoUpdateManager
    {
        IObservable<PitchUpdateInfo> UpdateAvailableStream { get; }
    }
}
