/*
 * Squirrel update outcomes; UpdaterIsAlreadyRunning is 0, so a default value reads as that case
 * rather than success.
 */
namespace Lorvino.Pitch.Models
{
    public enum SquirrelUpdateProcessResult
    {
        UpdaterIsAlreadyRunning,
        CheckForUpdatesFailed,
        NoNewUpdatesFound,
        DownloadUpdatesFailed,
        Cancel,
        ApplyReleasesFailed,
        UpdateSucceeded
    }
}
