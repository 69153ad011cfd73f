/*
 * Update dialog states, from checking through downloading and applying to ready, failed or showing
 * release notes; CheckingForUpdate is 0 and therefore the default.
 */
namespace Lorvino.Pitch.Models
{
    public enum UpdateProgressDialogState
    {
        CheckingForUpdate,
        DownloadingUpdate,
        NoUpdateFound,
        Updating,
        ApplyingReleasesFailed,
        CheckingForUpdateFailed,
        DownloadingUpdatesFailed,
        UpdateIsReady,
        UpdateIsInProgress,
        ShowReleaseNotesOnStartup,
        ShowReleaseNotes,
        UpdateFailed
    }
}
