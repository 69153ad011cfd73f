/*
 * Schedules a restart after shutdown, optionally for a named executable, and restarts when needed.
 */
namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchApplicationRestarter
    {
        void InitiateRestartAfterShutdown(string executableName = null);

        void RestartApplicationIfNeeded();
    }
}
