/*
 * Backs an upsell dialog that promotes a paid feature. Initialize picks the parent window and, per
 * dialog type, the title, subtitle, image, feature list and button text. It also stores the type
 * and source for logging. ContactSales and Close each write a log entry tagged with the feature,
 * source and license type id, then set DialogResult to Upgrade or Close, which CreateNewResult
 * turns into IsUpgradeChosen. Dispose also releases the injected localisation object.
 */
using System;
using JalleRio.Windows.Common.Constants;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Dialogs;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Dialog;
using Lorvino.Pitch.Models.Enums;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.Utils;
using JalleRio.Windows.Core.Models.Platform;

namespace Lorvino.Pitch.ViewModels.Dialogs
{
    public class PitchUpsellDialogViewModel:
        DialogViewModelBase<PitchUpsellDialogResult, PitchUpsellDialogUserAction>, IPitchUpsellDialogViewModel
    {
        /// <summary>
        /// Set by Initialize; until then it holds the default WindowId value.
        /// </summary>
        private WindowId parentWindowId;

        private readonly I18n i18n;
        private readonly IStructuredLogging structuredLogging;
        private readonly IPreferencesDataStorage preferencesDataStorage;

        /// <summary>
        /// Dialog source and type are kept from Initialize only to fill the log fields in
        /// ContactSales and Close.
        /// </summary>
        private UpsellDialogSource dialogSource;
        private UpsellDialogType dialogType;

        public PitchUpsellDialogViewModel(
            ILocalizationManager localizationManager,
            I18n i18N,
            IStructuredLogging structuredLogging,
            IPreferencesDataStorage preferencesDataStorage
        ) : base (localizationManager)
        {
            i18n = i18N;
            this.structuredLogging = structuredLogging;
            this.preferencesDataStorage = preferencesDataStorage;
        }

        protected override void InitializeUI()
        { }

        public override WindowId ParentWindowId => parentWindowId;

        public override PitchUpsellDialogResult CreateNewResult(PitchUpsellDialogUserAction userAction)
        {
            // Only Upgrade counts as choosing to upgrade; Close or any other action yields false.
            return new PitchUpsellDialogResult
            {
                IsUpgradeChosen = userAction == PitchUpsellDialogUserAction.Upgrade
            };
        }

        public void ContactSales()
        {
            structuredLogging.CreateLogEntry(ActionLogFieldValues.Click,
                    ObjectLogFieldValues.ContactSales,
                    TriggerLogFieldValues.Undefined)
                .WithFeature(dialogType.ToFeatureLogFieldValue())
                .AddField("source", dialogSource.ToSourceLogFieldValues())
                .AddField("license_type_oid", preferencesDataStorage.UserAccount.EffectiveLicenseInformation?.ObfuscatedLicenseTypeId?.Value)
                .Log();
            // Contacting sales is reported to the caller as the Upgrade action.
            DialogResult = PitchUpsellDialogUserAction.Upgrade;
        }

        /// <summary>
        /// Replaces the base close without calling base.Close: it logs a close event under the same
        /// object value as ContactSales, then reports Close as the result.
        /// </summary>
        public override void Close()
        {
            structuredLogging.CreateLogEntry(ActionLogFieldValues.Close,
                    ObjectLogFieldValues.ContactSales,
                    TriggerLogFieldValues.Undefined).
                WithFeature(dialogType.ToFeatureLogFieldValue()).
                AddField("source", dialogSource.ToSourceLogFieldValues()).
                AddField("license_type_oid",
                    preferencesDataStorage.UserAccount.EffectiveLicenseInformation?.ObfuscatedLicenseTypeId?.Value)
                .Log();
            DialogResult = PitchUpsellDialogUserAction.Close;
        }

        /// <summary>
        /// These display values are set only by Initialize and stay unchanged if the dialog type
        /// matches no case of the switch.
        /// </summary>
        public I18nString Title { get; private set; }
        public I18nString Subtitle { get; private set; }
        public I18nString FeatureList { get; private set; }
        public I18nString FeatureListIntro { get; private set; }
        public I18nString UpgradeButtonText { get; private set; }
        public Uri ImageUri { get; private set; }

        public void Initialize(LorvinoDescriptor? lorvinoDescriptor, UpsellDialogType upsellDialogType,
            UpsellDialogSource dialogSource)
        {
            // With a descriptor the parent is that document's main window; with null it falls back
            // to the application's main window.
            parentWindowId = lorvinoDescriptor != null
                ? new WindowId(lorvinoDescriptor.Lid, LorvinoWindowType.MainWindow)
                : WindowId.MainWindow;

            // LiveLorvino and Commenting share the team feature list and the contact-sales button
            // text; Analytics has its own feature list and an upgrade-now button.
            switch (upsellDialogType)
            {
                case UpsellDialogType.LiveLorvino:
                    Title = i18n.LiveLorvinoPaywallTitle;
                    Subtitle = i18n.LiveLorvinoPaywallSubtitle;
                    ImageUri = new Uri($"{ProductConstants.LorvinoPitchExeResourcePackName}" +
                                       "Assets/Images/Paywall/LiveLorvino.png");
                    FeatureList = i18n.UpsellFeatures;
                    FeatureListIntro = i18n.PaywallStartPbTeam;
                    UpgradeButtonText = i18n.UpsellDialogContactSales;
                    break;

                case UpsellDialogType.Commenting:
                    Title = i18n.CommentingPaywallTitle;
                    Subtitle = i18n.CommentingPaywallSubTitle;
                    ImageUri = new Uri($"{ProductConstants.LorvinoPitchExeResourcePackName}" +
                                       "Assets/Images/Paywall/Commenting.png");
                    FeatureList = i18n.UpsellFeatures;
                    FeatureListIntro = i18n.PaywallStartPbTeam;
                    UpgradeButtonText = i18n.UpsellDialogContactSales;
                    break;

                case UpsellDialogType.Analytics:
                    Title = i18n.AnalyticsPaywallTitle;
                    Subtitle = i18n.AnalyticsPaywallSubtitle;
                    ImageUri = new Uri($"{ProductConstants.LorvinoPitchExeResourcePackName}" +
                                       "Assets/Images/Paywall/Analytics.png");
                    FeatureList = i18n.AnalyticsPaywallFeatureList;
                    FeatureListIntro = i18n.AnalyticsPaywallFeautreIntro;
                    UpgradeButtonText = i18n.UpgradeNowButton;
                    break;
            }

            // Stored after the switch so the following log calls report the type and source this
            // dialog was opened with.
            this.dialogSource = dialogSource;
            this.dialogType = upsellDialogType;
        }

        public override void Dispose()
        {
            // This view model disposes the I18n instance it was given, so that instance is
            // unusable once the dialog is disposed.
            i18n.Dispose();
            base.Dispose();
        }
    }
}
