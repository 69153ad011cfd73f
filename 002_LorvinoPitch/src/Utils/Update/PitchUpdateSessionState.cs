/*
 * Extends the shared update session state with the update library's manager for this session and
 * the update info once found.
 */
using System;
using System.Threading;
using Squirrel;
using Lorvino.Pitch.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Desktop.Utils.Update;

namespace Lorvino.Pitch.Utils.Update
{
    public class PitchUpdateSessionState : UpdateSessionState
    {
        public PitchUpdateSessionState(IUpdateManager squirrelUpdateManager, string sessionId, UpdateStartedFrom? startedFrom, CancellationToken cancellationToken) :
            base(sessionId, startedFrom, cancellationToken)
        {
            this.SquirrelUpdateManager = squirrelUpdateManager;
        }

        public IUpdateManager SquirrelUpdateManager { get; }
        public PitchUpdateInfo UpdateInfo { get; set; }

        /// <summary>
        /// Null until UpdateInfo is set.
        /// </summary>
        public override Version UpdateVersion => UpdateInfo?.UpdateVersion;

        /// <summary>
        /// The session owns the manager it was given, so disposing the session disposes it.
        /// </summary>
        public override void Dispose()
        {
            SquirrelUpdateManager.Dispose();
        }
    }
}
