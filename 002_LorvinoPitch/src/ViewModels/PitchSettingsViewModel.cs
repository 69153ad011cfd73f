/*
 * Adapts the shared settings screen to this app. Help, training, support and dashboard links go
 * through the URI navigator, the licence name gets a trial suffix, and update progress is spread
 * over a single bar. The constructor wires three subscriptions. Licence changes refresh the
 * licence text, while connection-status changes and IsUpdateInProgress changes both re-raise
 * IsCheckForUpdatesEnabled, which is computed from those two values.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Caliburn.Micro;
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Common;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Desktop.Interfaces;

namespace Lorvino.Pitch.ViewModels
{
    public class PitchSettingsViewModel : SettingsViewModel
    {
        /// <summary>
        /// Composite format filled with the licence name; for example, a name of Pro gives Pro
        /// Trial.
        /// </summary>
        private const string TrialLicenseFormat = "{0} Trial";

        private readonly IUriNavigator uriNavigator;
        private readonly ITranslationManager translationManager;
        private readonly IPitchApplication pitchApplication;
        private readonly IPitchDialogDisplayer dialogDisplayer;
        private readonly IStructuredLogging structuredLogging;
        private readonly ISchedulerHelper schedulerHelper;
        private readonly IConnectionHealthChecker connectionHealthChecker;

        /// <summary>
        /// Licence and property-change subscriptions, disposed together in Dispose.
        /// </summary>
        private readonly List<IDisposable> subsciptions;

        public PitchSettingsViewModel(
            IPitchPreferencesDataStorage preferencesDataStorage,
            IUriNavigator uriNavigator,
            IEnvironmentInfoProvider environmentInfoProvider,
            IAutoUpdateManager autoUpdaterManager,
            ILocalizationManager localizationManager,
            ITranslationManager translationManager,
            IConnectionHealthChecker connectionHealthChecker,
            IPitchApplication pitchApplication,
            IPitchDialogDisplayer dialogDisplayer,
            IPitchUserAuthenticator pitchUserAuthenticator,
            IStructuredLogging structuredLogging,
            ISchedulerHelper schedulerHelper)
            : base(preferencesDataStorage, uriNavigator, environmentInfoProvider, autoUpdaterManager, localizationManager, translationManager, connectionHealthChecker)
        {
            this.uriNavigator = uriNavigator;
            this.translationManager = translationManager;
            this.connectionHealthChecker = connectionHealthChecker;
            this.pitchApplication = pitchApplication;
            this.dialogDisplayer = dialogDisplayer;
            this.structuredLogging = structuredLogging;
            this.schedulerHelper = schedulerHelper;

            subsciptions = new List<IDisposable>
            {
                pitchUserAuthenticator.LicenseStateUpdated.Subscribe(UpdateLicenseText),
                connectionHealthChecker.StatusChanged.NotifyPropertyChanges(this, () => IsCheckForUpdatesEnabled),

                this.OnPropertyChanges(x => x.IsUpdateInProgress)
                    .NotifyPropertyChanges(this, () => IsCheckForUpdatesEnabled),
            };
        }

        /// <summary>
        /// Combines the app title with the inherited Version and a fixed 64-bit label.
        /// </summary>
        public string AppNameWithVersion => $"{pitchApplication.Title} {Version} (64 bit)";

        /// <summary>
        /// Recomputed on each read; the subscriptions only tell the view to read it again when
        /// connectivity or update progress changes.
        /// </summary>
        public override bool IsCheckForUpdatesEnabled => !IsUpdateInProgress && connectionHealthChecker.IsOnline;

        public override void NavigateToApplicationKnowledgebase()
        {
            uriNavigator.TryNavigateToPitchForWindowsHelp();
        }

        public override void NavigateToLearnCenterForLorvino()
        {
            uriNavigator.TryNavigateToWorkshopAndTraining();
        }

        public override void NavigateToContactSupport()
        {
            uriNavigator.TryNavigateToPitchContactSupport();
        }

        public override string GetLicenseName(UserAccount userAccount)
        {
            // Only an explicit IsInTrial of false uses the plain name; a trial, or missing licence
            // information, selects the trial format.
            var format = userAccount?.EffectiveLicenseInformation?.IsInTrial == false ? "{0}" : TrialLicenseFormat;

            // An empty or missing licence name, including a null account, yields a dash, so the
            // trial format is never applied to a blank name.
            return string.IsNullOrEmpty(userAccount?.EffectiveLicenseInformation?.LicenseName)
                ? "-"
                : string.Format(format, userAccount.EffectiveLicenseInformation.LicenseName);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Ends the licence and change-notification subscriptions after the base cleanup.
            subsciptions.DisposeAll();
        }

        protected override void HandleUpdateProgress(ApplicationUpdateProgress progress)
        {
            UpdateCurrentStep = progress.EventType;

            // Download maps onto the first half of the bar and every later step onto the second
            // half. With progress 40, Download gives 20 and any later step gives 70, while
            // DownloadStarted resets the bar to 0.
            UpdateCurrentProgressValue = UpdateCurrentStep switch
            {
                ApplicationUpdateEventType.DownloadStarted => 0,
                ApplicationUpdateEventType.Download => progress.Progress * 0.5,
                _ => progress.Progress * 0.5 + 50
            };
        }

        public override void NavigateToSyncedPrezis()
        {
            // Routes the synced-items entry to the dashboard page.
            uriNavigator.TryNavigateToPitchDashboard();
        }
    }
}
