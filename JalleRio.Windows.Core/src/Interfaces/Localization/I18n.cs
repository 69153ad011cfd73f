/*
 * Hands out translated texts as I18nString objects. Plain texts are cached per key and reused,
 * while formatted texts are created anew on each call with their arguments captured. Both
 * collections are kept so that a culture change can re-resolve every text. The constructor's
 * subscription drives RefreshAll, which copies the collections under the lock and then refreshes
 * each text outside it. Dispose ends that subscription and empties both collections.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Core.Interfaces.Localization
{
    /// <summary>
    /// The translated texts of the framework, one member per translation key (the member's name).
    /// Every text handed out follows culture changes until this object is disposed.
    /// </summary>
    public class I18n : IDisposable
    {
        private readonly ITranslationManager translationManager;
        /// <summary>
        /// One shared instance per key is created on the first read of its property, so every
        /// binding to the same property watches the same object.
        /// </summary>
        private readonly Dictionary<string, I18nString> plainTexts = new Dictionary<string, I18nString>();
        /// <summary>
        /// Every text built by Format is kept here until Dispose; each call adds an entry, even for
        /// the same key and arguments.
        /// </summary>
        private readonly List<I18nString> formattedTexts = new List<I18nString>();
        /// <summary>
        /// Guards both collections; RefreshAll takes it only long enough to copy them.
        /// </summary>
        private readonly object gate = new object();
        private readonly IDisposable cultureSubscription;

        public I18n(ITranslationManager translationManager, ILocalizationManager localizationManager)
        {
            this.translationManager = translationManager;
            // The culture value emitted is ignored; any emission re-resolves every text handed out
            // so far.
            cultureSubscription = localizationManager.CultureChanged.Subscribe(_ => RefreshAll());
        }

        /// <summary>
        /// The key comes from CallerMemberName, so renaming one of these properties changes the
        /// translation key it looks up.
        /// </summary>
        public I18nString CancelButton => Text();
        public I18nString RetryButton => Text();
        public I18nString OkButton => Text();
        public I18nString Yes => Text();
        public I18nString No => Text();
        public I18nString UpgradeNowButton => Text();
        public I18nString SearchResults => Text();
        public I18nString AllPrezisFilter => Text();
        public I18nString MyLorvinosFilter => Text();
        public I18nString NewFolderName => Text();
        public I18nString UpdatingTemplatesStatusText => Text();
        public I18nString OfflineStatusText => Text();
        public I18nString LoadingPresentationsStatusText => Text();
        public I18nString SyncInProgressStatusText => Text();
        public I18nString SyncedStatusText => Text();

        public I18nString PbizFileFilter => Text();
        public I18nString PbizErrorDescription => Text();
        public I18nString PbizErrorTitle => Text();
        public I18nString ConfirmCancelPdfExport => Text();
        public I18nString ConfirmCancelPdfExportTitle => Text();

        public I18nString PitchEditor => Text();
        public I18nString PitchCommenter => Text();
        public I18nString PitchViewer => Text();
        public I18nString ShareDialogRemoveFromLorvino => Text();
        public I18nString ShareInvitedUserDoesntHaveLicenseForRole => Text();

        public I18nString DeleteBothButtonText => Text();
        public I18nString DeleteLinkDialogTitle => Text();
        public I18nString DeleteLinkAndKeepDataButtonText => Text();
        public I18nString DeleteLinkButtonText => Text();
        public I18nString ConfirmRevokeLink => Text();
        public I18nString ConfirmRevokeLinkWithAnalytics => Text();

        public I18nString UpsellFeatures => Text();
        public I18nString PaywallStartPbTeam => Text();
        public I18nString UpsellDialogContactSales => Text();
        public I18nString LiveLorvinoPaywallTitle => Text();
        public I18nString LiveLorvinoPaywallSubtitle => Text();
        public I18nString CommentingPaywallTitle => Text();
        public I18nString CommentingPaywallSubTitle => Text();
        public I18nString AnalyticsPaywallTitle => Text();
        public I18nString AnalyticsPaywallSubtitle => Text();
        public I18nString AnalyticsPaywallFeatureList => Text();
        public I18nString AnalyticsPaywallFeautreIntro => Text();

        public I18nString TemplateDialogTitleOnNewTemplatesAvailable => Text();
        public I18nString TemplateDialogDescriptionOnNewTemplatesAvailable => Text();
        public I18nString TemplateDialogTemplatesAvailableGetThemNow => Text();
        public I18nString TemplateDialogTemplatesAvailableGetThemLater => Text();
        public I18nString TemplateDialogTitleOnProgress => Text();
        public I18nString TemplateDialogTemplatesOnProgressIWillGetThemLater => Text();
        public I18nString TemplateDialogTitleOnSuccess => Text();
        public I18nString TemplateDialogDescriptionOnSuccess => Text();
        public I18nString TemplateDialogTitleOnError => Text();
        public I18nString TemplateDialogDescriptionOnError => Text();

        /// <summary>
        /// Format takes its key explicitly through nameof, because it has no CallerMemberName
        /// parameter; the arguments are captured and formatted again with the current culture on
        /// each refresh.
        /// </summary>
        public I18nString ShareInvitedUserIsNotLorvinoUserError(string email) => Format(nameof(ShareInvitedUserIsNotLorvinoUserError), email);

        public I18nString BusinessLicenseRequired(string productName) => Format(nameof(BusinessLicenseRequired), productName);

        public I18nString FailedToAddCollaborator(string email) => Format(nameof(FailedToAddCollaborator), email);

        public I18nString TemplateDialogTemplatesOnProgressNumberOfTemplatesDownloaded(int current, int total) =>
            Format(nameof(TemplateDialogTemplatesOnProgressNumberOfTemplatesDownloaded), current, total);

        /// <param name="names">The names shown, one a line.</param>
        /// <param name="newLine">The line break put before the count of the others.</param>
        /// <param name="othersCount">How many names are not shown.</param>
        public I18nString MoreCollaboratosTooltip(string names, string newLine, int othersCount) =>
            Format(nameof(MoreCollaboratosTooltip), names, newLine, othersCount);

        /// <summary>
        /// A save/open dialog filter for one extension pattern, e.g. "*.pdf" gives
        /// "PDF files (*.pdf)|*.pdf".
        /// </summary>
        public string GetTranslatedFileExtensionFilter(string extensionPattern)
        {
            // Only leading '*' and '.' characters are trimmed: "*.pdf" becomes "PDF", "*.tar.gz"
            // becomes "TAR.GZ", and "*.*" becomes an empty name. The name fills {0} of the
            // translated pattern and the original pattern fills {1}. The result is a plain string
            // looked up on each call, so it does not follow later culture changes.
            var name = extensionPattern.TrimStart('*', '.').ToUpperInvariant();
            return string.Format(CultureInfo.CurrentCulture, translationManager.GetTranslation("FileExtensionFilter"), name, extensionPattern);
        }

        public void Dispose()
        {
            // Unsubscribing first means no new refresh starts on texts being cleared; texts
            // already handed out keep their last value afterwards.
            cultureSubscription.Dispose();
            lock (gate)
            {
                plainTexts.Clear();
                formattedTexts.Clear();
            }
        }

        private I18nString Text([CallerMemberName] string key = null)
        {
            lock (gate)
            {
                if (!plainTexts.TryGetValue(key, out var text))
                {
                    // The I18nString resolves once on construction, so the first read of a
                    // property performs the lookup; the lambda keeps the key for later refreshes.
                    text = new I18nString(() => translationManager.GetTranslation(key));
                    plainTexts[key] = text;
                }

                return text;
            }
        }

        private I18nString Format(string key, params object[] args)
        {
            // The text is built outside the lock, so the translation lookup and formatting do not
            // hold it.
            var text = new I18nString(() => string.Format(CultureInfo.CurrentCulture, translationManager.GetTranslation(key), args));
            lock (gate)
            {
                formattedTexts.Add(text);
            }

            return text;
        }

        private void RefreshAll()
        {
            List<I18nString> texts;
            lock (gate)
            {
                // Copying under the lock and refreshing outside it keeps PropertyChanged handlers
                // from running while the lock is held. It also lets a handler that reads a
                // property or calls Format add entries without changing a collection being
                // enumerated.
                texts = new List<I18nString>(plainTexts.Values);
                texts.AddRange(formattedTexts);
            }

            texts.ForEach(text => text.Refresh());
        }
    }
}
