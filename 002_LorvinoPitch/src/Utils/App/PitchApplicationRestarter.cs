/*
 * Holds a deferred restart request. InitiateRestartAfterShutdown stores a flag and an optional
 * executable name, and RestartApplicationIfNeeded later acts on them through Squirrel's
 * UpdateManager.RestartApp.
 */
using JetBrains.Annotations;
using Lorvino.Pitch.Interfaces;

namespace Lorvino.Pitch.Utils.App
{
    public class PitchApplicationRestarter : IPitchApplicationRestarter
    {
        public bool IsRestartNeeded { get; private set; }

        [CanBeNull]
        public string ExecutableName { get; private set; }
        
        public virtual void RestartBySquirrel(string executableName)
        {
            Squirrel.UpdateManager.RestartApp(this.ExecutableName);
        }

        /// <summary>
        /// Only records the request, and null is an allowed name. Nothing restarts until
        /// RestartApplicationIfNeeded is called.
        /// </summary>
        public void InitiateRestartAfterShutdown([CanBeNull] string executableName = null)
        {
            this.IsRestartNeeded = true;
            this.ExecutableName = executableName;
        }

        public void RestartApplicationIfNeeded()
        {
            if(!this.IsRestartNeeded) return;

            this.RestartBySquirrel(this.ExecutableName);
        }
    }
}
