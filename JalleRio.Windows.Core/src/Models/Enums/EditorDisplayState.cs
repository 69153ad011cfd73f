namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// What an editor window shows: the editor itself, a loading screen, or one of its error and progress screens.
    /// </summary>
    public enum EditorDisplayState
    {
        Unknown,
        NoLorvino,
        Loading,
        Loaded,
        EditorLoading,
        EditorLoaded,
        LorvinoCreation,
        StartingOfflineLorvinoCreation,
        TemplateDownloadAndLorvinoCreation,
        DelayedLorvinoCreation,
        TemplatesUnavailable,
        EditedLorvinoLoading,
        EditedLorvinoLoaded,
        LoadingEditorBeforeSaving,
        LocalSaveFirstLoadingShown,
        Download,
        DownloadFromPreview,
        OsDownloadOnlineOnly,
        UploadForCopy,
        VersionConflictError,
        SyncLorvinoError,
        DeleteInProgress,
        DeleteError,
        UserNotLoggedInErrorShown
    }
}
