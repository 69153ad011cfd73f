namespace JalleRio.Windows.Core.Models.Sync
{
    /// <summary>
    /// The step a sync command is in, as its log reports it.
    /// </summary>
    public enum SyncStep
    {
        CreateRemoteLorvinoStarted,
        CoeditUploadStarted,
        UploadFinished,
        LocalUpdateStarted,
        ConvertingOtBToPdom,
        ParsingMainLorvino
    }
}
