/*
 * Lists the values an entry's object field can take, naming what an action was done to; the member
 * name is written, so its spelling and case are what appear in the log.
 */
namespace JalleRio.Windows.Common.Logging.Models.LogFields
{
    /// <summary>
    /// A value of a structured log entry's "object" field; the member name is what gets written.
    /// </summary>
    public enum ObjectLogFieldValues
    {
        /// <summary>
        /// Application is value zero, the default of an unset object field.
        /// </summary>
        Application,
        DesktopApp,
        Editor,
        OnboardingEditor,
        Menu,
        AnalyticsMenu,
        /// <summary>
        /// Lorvino and lorvino are separate members that differ only in case, and each is written
        /// with its own spelling.
        /// </summary>
        Lorvino,
        lorvino,
        LorvinoCard,
        LorvinoDetails,
        Details,
        Media,
        PbizFile,
        PdfExport,
        Link,
        PitchLink,
        ViewLink,
        New,
        Revoke,
        SharingLorvino,
        PitchShareDialog,
        PrivacyIconPopup,
        PitchUpsellDialog,
        ContactSales,
        LicenseExpiredDialog,
        ContinueOffline,
        UpgradeLicense,
        CheckLicense,
        TrialExpirationNotification,
        GracePeriodExpirationNotification,
        TrialUpgradeNow,
        GracePeriodUpgradeNow,
        ExpirationNotificationClose,
        GetStartedPopup,
        GotToTrainingVideo,
        GetStartedPopopClose,
        SaveConflictResolutionDialog,
        TemplateSyncProgressDialog,
        TermsOfUseDialog,
        OrgTemplate,
        templates_list,
        JsLoadedAllAssets,
        JsReadyNotify,
        LorvinoLoadErrorFromBackend
    }
}
