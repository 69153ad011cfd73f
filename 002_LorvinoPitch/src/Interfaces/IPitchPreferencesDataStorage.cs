/*
 * Preferences storage that also streams session data and user accounts, stores the sidebar open
 * state, and keeps the ignore-delta-updates flag with a stream signalling its initialization.
 */
using System;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Services.Models;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchPreferencesDataStorage : IPreferencesDataStorage, IObservable<SessionData>, IObservable<UserAccount>
    {
        bool IsSidebarOpened();

        void SaveSidebarState(bool isOpened);

        bool IgnoreDeltaUpdates { get; set; }

        IObservable<bool> IgnoreDeltaUpdatesInitialized { get; }
    }
}
