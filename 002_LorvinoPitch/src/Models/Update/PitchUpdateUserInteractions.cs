/*
 * User choices in the update flow; None is 0, so an unset value equals None.
 */
namespace Lorvino.Pitch.Models.Update
{
    public enum PitchUpdateUserInteractions
    {
        None,
        Cancel,
        Close,
        DownloadAndInstallUpdate,
        RunInBackground,
        RelaunchIt,
        ContinueUpdate,
        NotNow,
        QuitAnyway,
        RetryUpdate
    }
}
