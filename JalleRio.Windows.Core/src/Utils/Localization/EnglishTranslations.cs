/*
 * Holds the English user-interface texts as one read-only map from translation key to text.
 * TranslationManager registers it as the table for the two-letter language "en" and also searches
 * it whenever the chosen language's table lacks a key, so it is the last text tried before the key
 * itself is returned. Some values are composite format strings whose numbered placeholders the
 * caller fills in, and a few contain newlines that split a text into lines. The map is built once,
 * on first use of the class, and every reader shares that single instance.
 */
using System;
using System.Collections.Generic;

namespace JalleRio.Windows.Core.Utils.Localization
{
    /// <summary>
    /// The English texts, by translation key. Texts with {0}, {1} … are format strings.
    /// </summary>
    public static class EnglishTranslations
    {
        /// <summary>
        /// Keys compare ordinally, so lookups are case-sensitive and "okbutton" finds nothing. The
        /// entries use indexer initialisers, so a repeated key would overwrite the earlier text
        /// instead of throwing. Format entries take their arguments in placeholder order; e.g.
        /// FileExtensionFilter with "Image" and "*.png" gives "Image files (*.png)|*.png", the
        /// description-and-pattern pair a file dialog filter takes. A key left out of this table
        /// comes back from TranslationManager as the key itself.
        /// </summary>
        public static IReadOnlyDictionary<string, string> Texts { get; } = new Dictionary<string, string>(StringComparer.Ordinal)
        {
            // Buttons and common words
            ["OkButton"] = "OK",
            ["CancelButton"] = "Cancel",
            ["CloseButton"] = "Close",
            ["RetryButton"] = "Retry",
            ["RetrySave"] = "Retry saving",
            ["Yes"] = "Yes",
            ["No"] = "No",
            ["UpgradeNowButton"] = "Upgrade now",
            ["ControlKeyText"] = "Ctrl",
            ["PresenterViewButton"] = "Presenter view",
            ["FileExtensionFilter"] = "{0} files ({1})|{1}",
            ["FilterStringAllSupportedImages"] = "All supported images",
            ["FilterStringAllSupportedVideoFiles"] = "All supported video files",

            // Menus
            ["FileMenu"] = "File",
            ["EditMenu"] = "Edit",
            ["ToolsMenu"] = "Tools",
            ["WindowMenu"] = "Window",
            ["HelpMenu"] = "Help",
            ["NewLorvinoMenuItem"] = "New presentation",
            ["PitchNewLorvinoMenuItem"] = "New presentation",
            ["SyncPrezisMenuItem"] = "Sync presentations",
            ["SignOutMenuItem"] = "Sign out",
            ["ExitMenuItem"] = "Exit",
            ["SearchLorvino"] = "Search",
            ["SettingsMenuItem"] = "Settings",
            ["ViewAnalyticsMenuItem"] = "View analytics",
            ["WindowMenuPlaceHolder"] = "No open presentations",
            ["LorvinoDashboardMenuText"] = "Lorvino dashboard",
            ["CheckForUpdatesMenuItem"] = "Check for updates",
            ["SupportMenuItem"] = "Contact support",
            ["KnowledgeBaseMenuItem"] = "Knowledge base",
            ["WorkShopAndTrainingMenuItem"] = "Workshops and training",
            ["YourAccountMenuItem"] = "Your account",
            ["AboutMenuItem"] = "About",

            // Home screen and sync
            ["AllPrezisFilter"] = "All presentations",
            ["SearchResults"] = "Search results",
            ["UpdatingTemplatesStatusText"] = "Updating templates…",
            ["PitchLorvinoCardSyncToolTipUpload"] = "Uploading changes",
            ["PitchLorvinoCardUploadFailed"] = "Upload failed",
            ["LorvinoCardPreviewMenuItem"] = "Preview",
            ["LorvinoCardPresentLiveMenuItem"] = "Present live",
            ["LorvinoCardShareMenuItem"] = "Share",
            ["LorvinoCardShareViaLinkMenuItem"] = "Share via link",
            ["LorvinoCardPrivacyMenuItem"] = "Privacy",
            ["LorvinoCardExportToPdfMenuItem"] = "Export to PDF",
            ["LorvinoCardExportToPortableMenuItem"] = "Export portable presentation",
            ["LorvinoCardExportToPbizMenuItem"] = "Export diagnostic package",
            ["LorvinoCardMakeACopyMenuItem"] = "Make a copy",
            ["LorvinoCardDeleteMenuItem"] = "Delete",
            ["PitchEditorSessionReloadFailedTitle"] = "The presentation could not be reloaded",
            ["PitchEditorSessionReloadFailedDescription"] = "Your connection was restored, but the presentation could not be reloaded. Close it and open it again.",
            ["PitchSaveFailedBeforeReloadTitle"] = "Your changes could not be saved",
            ["PitchSaveFailedBeforeReloadDescription"] = "Your latest changes could not be saved before the presentation was reloaded. Retry saving, or reload without them.",

            // Keys the code asks for that had no text
            ["MyLorvinosFilter"] = "My presentations",
            ["NewFolderName"] = "New folder",
            ["OfflineStatusText"] = "Offline",
            ["LoadingPresentationsStatusText"] = "Loading presentations…",
            ["SyncInProgressStatusText"] = "Syncing…",
            ["SyncedStatusText"] = "All changes synced",
            ["NoResultInAppMessage"] = "No presentations found",
            ["LorvinoCopyTitle"] = "Copy of {0}",
            ["PortableExportFailedTitle"] = "Export failed",
            ["PortableExportFailedMessage"] = "The presentation could not be exported as portable files.",
            ["InsertMediaWithConversionOfflineErrorTitle"] = "You are offline",
            ["InsertMediaWithConversionOfflineErrorMessage"] = "Inserting this file needs an internet connection. Try again when you are online.",
            ["FilterStringPowerpointFiles"] = "PowerPoint files",
            ["TermsOfUseTitle"] = "Terms of use",
            ["TermsOfUseText"] = "To use Lorvino Pitch, accept the terms of use.",
            ["TermsOfUseAccept"] = "Accept",
            ["TermsOfUseDecline"] = "Decline",
            ["BluetoothPermissionRegistrationTitle"] = "Allow the clicker",
            ["BluetoothPermissionRegistrationMessage"] = "To use a Bluetooth clicker, Lorvino Pitch needs a one-time permission. Windows will ask you to allow it.",
            ["BluetoothPermissionRegistrationAllow"] = "Allow",
            ["BluetoothPermissionRegistrationCancel"] = "Cancel",

            // Licence
            ["PitchLicenseExpirationTitle"] = "Your Lorvino Pitch licence has expired",
            ["LicenseExpirationSecondLine"] = "Renew your licence to keep creating and editing presentations.",
            ["LicenseExpirationTitle"] = "Your licence has expired",
            ["LicenseExpirationFirstLine"] = "Your licence does not include this application.",
            ["LicenseExpirationGoToOtherApplication"] = "Go to {0}",
            ["BusinessLicenseRequired"] = "A {0} business licence is required.",

            // Export
            ["PbizFileFilter"] = "Lorvino diagnostic package",
            ["PbizErrorTitle"] = "Export failed",
            ["PbizErrorDescription"] = "The diagnostic package could not be created.",
            ["ConfirmCancelPdfExportTitle"] = "Cancel PDF export?",
            ["ConfirmCancelPdfExport"] = "The PDF export is not finished yet. Do you want to cancel it?",

            // Portable export dialog
            ["ExportPresentationDescription"] = "Choose the systems the portable presentation will run on.",
            ["ExportPresentationWarning"] = "The presentation could not be fully checked, so some of its content may not work in the portable file.",
            ["ExportPresentationErrorTitle"] = "This presentation cannot be exported",
            ["ExportPresentationErrorDescription"] = "It contains content that portable files do not support.",

            // Sharing
            ["PitchEditor"] = "Editor",
            ["PitchCommenter"] = "Commenter",
            ["PitchViewer"] = "Viewer",
            ["ShareDialogRemoveFromLorvino"] = "Remove from presentation",
            ["ShareInvitedUserIsNotLorvinoUserError"] = "{0} does not have a Lorvino account yet.",
            ["ShareInvitedUserDoesntHaveLicenseForRole"] = "This person's licence does not allow this role.",
            ["FailedToAddCollaborator"] = "{0} could not be added.",
            ["MoreCollaboratosTooltip"] = "{0}{1}and {2} more",

            // Links
            ["DeleteLinkDialogTitle"] = "Delete link",
            ["ConfirmRevokeLink"] = "Anyone using this link will lose access to the presentation.",
            ["ConfirmRevokeLinkWithAnalytics"] = "Anyone using this link will lose access to the presentation. Do you also want to delete its analytics data?",
            ["DeleteLinkButtonText"] = "Delete link",
            ["DeleteLinkAndKeepDataButtonText"] = "Delete link, keep data",
            ["DeleteBothButtonText"] = "Delete both",

            // Sign-in
            ["LoginFailed"] = "The email or password is not correct.",
            ["LoginFieldsMissing"] = "Enter your email and password.",

            // Upsell
            ["UpsellFeatures"] = "Live presenting\nCommenting\nPresentation analytics",
            ["PaywallStartPbTeam"] = "Upgrade to a team plan to get:",
            ["UpsellDialogContactSales"] = "Contact sales",
            ["LiveLorvinoPaywallTitle"] = "Present live with your team plan",
            ["LiveLorvinoPaywallSubtitle"] = "Live presenting is not part of your current plan.",
            ["CommentingPaywallTitle"] = "Get feedback with comments",
            ["CommentingPaywallSubTitle"] = "Inviting people to comment is not part of your current plan.",
            ["AnalyticsPaywallTitle"] = "See how your presentations perform",
            ["AnalyticsPaywallSubtitle"] = "Analytics are not part of your current plan.",
            ["AnalyticsPaywallFeautreIntro"] = "With analytics you can:",
            ["AnalyticsPaywallFeatureList"] = "See who viewed your presentation\nSee how long they stayed\nSee which parts they looked at",

            // Templates
            ["TemplateDialogTitleOnNewTemplatesAvailable"] = "New templates are available",
            ["TemplateDialogDescriptionOnNewTemplatesAvailable"] = "Your organisation has new or updated templates.",
            ["TemplateDialogTemplatesAvailableGetThemNow"] = "Get them now",
            ["TemplateDialogTemplatesAvailableGetThemLater"] = "Later",
            ["TemplateDialogTitleOnProgress"] = "Downloading templates",
            ["TemplateDialogTemplatesOnProgressNumberOfTemplatesDownloaded"] = "Downloading template {0} of {1}",
            ["TemplateDialogTemplatesOnProgressIWillGetThemLater"] = "I'll get them later",
            ["TemplateDialogTitleOnSuccess"] = "Templates are up to date",
            ["TemplateDialogDescriptionOnSuccess"] = "All templates have been downloaded.",
            ["TemplateDialogTitleOnError"] = "Templates could not be downloaded",
            ["TemplateDialogDescriptionOnError"] = "Check your connection and try again.",

            // Editor window
            ["EditorDownloadingLorvinoText"] = "Downloading the presentation…",

            // Updates
            ["PitchCheckingForUpdates"] = "Checking for updates",
            ["PitchCheckingForUpdatesFailed"] = "Checking for updates failed",
            ["PitchCheckingForUpdatesFailedDescription"] = "Check your connection and try again.",
            ["PitchDownloadingUpdates"] = "Downloading the update",
            ["PitchDownloadingUpdatesDescription"] = "You can keep working while the update downloads.",
            ["PitchUpdaterApplyingReleasesFailed"] = "The update could not be installed",
            ["PitchUpdaterApplyingReleasesFailedDescription"] = "Something went wrong while installing the update. Try again later.",
            ["PitchUpdaterContinueUpdate"] = "Continue update",
            ["PitchUpdaterDownloadAndInstallUpdateButton"] = "Download and install",
            ["PitchUpdaterDownloadingUpdatesFailed"] = "The update could not be downloaded",
            ["PitchUpdaterDownloadingUpdatesFailedDescription"] = "Check your connection and try again.",
            ["PitchUpdaterInstallingUpdates"] = "Installing the update",
            ["PitchUpdaterNewAppVersionIsAvailableTitle"] = "A new version is available",
            ["PitchUpdaterNotNowButton"] = "Not now",
            ["PitchUpdaterRelaunchItNowButton"] = "Relaunch now",
            ["PitchUpdaterRunInBackground"] = "Run in background",
            ["PitchUpdaterShowReleaseNotesDescription"] = "See what's new in this version.",
            ["PitchUpdaterShowReleaseNotesOnStartupDescription"] = "The app was updated. See what's new in this version.",
            ["PitchUpdaterStopUpdateButton"] = "Stop update",
            ["PitchUpdaterUpdateIsInProgress"] = "Update in progress",
            ["PitchUpdaterUpdateIsInProgressDescription"] = "The update is being installed. This can take a few minutes.",
            ["PitchUpdaterUpdateIsReadyDescription"] = "Relaunch the app to finish the update.",
            ["PitchUpdaterUpdateIsReadyTitle"] = "The update is ready",
            ["PitchUpdaterYouAreNowUpToDateTitle"] = "You are now up to date",
            ["PitchUpdaterYouAreUpToDateDescription"] = "You have the latest version.",
            ["PitchUpdaterYouAreUpToDateTitle"] = "You are up to date"
        };
    }
}
