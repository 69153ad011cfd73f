/*
 * Presents the app version, the signed-in user's email and licence name, and drives the manual
 * update check from the settings page. The constructor subscribes to the update manager's
 * in-progress and progress streams; their callbacks set the properties the view binds to, and
 * Dispose releases those subscriptions. Progress reports pass through HandleUpdateProgressChanged
 * into the overridable HandleUpdateProgress, and an Installed report also sets IsUpdateInstalled.
 * The licence text is first filled in OnInitializeAsync and again on each UpdateLicenseText call;
 * derived classes supply the licence name and the navigation targets.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The settings page of the home screen: version, licence, help links and the manual update
    /// check with its progress.
    /// </summary>
    public abstract class SettingsViewModel : ConductorItemBase, ISettingsViewModel, IDisposable
    {
        private readonly IPreferencesDataStorage preferencesDataStorage;
        private readonly IEnvironmentInfoProvider environmentInfoProvider;
        private readonly IAutoUpdateManager autoUpdaterManager;
        /// <summary>
        /// Holds the update-manager subscriptions opened in the constructor; Dispose releases and
        /// then empties it, so a second Dispose finds nothing left to release.
        /// </summary>
        private readonly List<IDisposable> subscriptions;
        private string licenseText;
        private bool isUpdateInProgress;
        private bool isUpdateInstalled;
        private ApplicationUpdateEventType updateCurrentStep;
        private double updateCurrentProgressValue;

        protected SettingsViewModel(
            IPreferencesDataStorage preferencesDataStorage,
            IUriNavigator uriNavigator,
            IEnvironmentInfoProvider environmentInfoProvider,
            IAutoUpdateManager autoUpdaterManager,
            ILocalizationManager localizationManager,
            ITranslationManager translationManager,
            IConnectionHealthChecker connectionHealthChecker)
        {
            this.preferencesDataStorage = preferencesDataStorage;
            this.environmentInfoProvider = environmentInfoProvider;
            this.autoUpdaterManager = autoUpdaterManager;
            // Subscribing here tracks update state from construction on, not only after
            // initialization, and keeps tracking it until Dispose.
            subscriptions = new List<IDisposable>
            {
                autoUpdaterManager.IsUpdateInProgressChanged.Subscribe(inProgress => IsUpdateInProgress = inProgress),
                autoUpdaterManager.UpdateProgressChanged.Subscribe(HandleUpdateProgressChanged)
            };
        }

        public string Version => environmentInfoProvider.AppVersion;

        /// <summary>
        /// Read from storage on each get, with no backing field, so the view sees a new value only
        /// when a change is raised for this name, as UpdateLicenseText does; null when storage
        /// holds no account.
        /// </summary>
        public string UserEmail => preferencesDataStorage.UserAccount?.Email;

        public string LicenseText
        {
            get => licenseText;
            private set => Set(ref licenseText, value);
        }

        public bool IsUpdateInProgress
        {
            get => isUpdateInProgress;
            private set
            {
                // Set returns whether the value really changed, so the dependent
                // IsCheckForUpdatesEnabled is re-announced only on a real switch, e.g. false to
                // true, and not on a repeated true.
                if (Set(ref isUpdateInProgress, value))
                {
                    NotifyOfPropertyChange(nameof(IsCheckForUpdatesEnabled));
                }
            }
        }

        /// <summary>
        /// True once an update has been installed; it takes effect at the next start.
        /// </summary>
        public bool IsUpdateInstalled
        {
            get => isUpdateInstalled;
            private set => Set(ref isUpdateInstalled, value);
        }

        public ApplicationUpdateEventType UpdateCurrentStep
        {
            get => updateCurrentStep;
            set => Set(ref updateCurrentStep, value);
        }

        /// <summary>
        /// The update progress bar's value, 0–100.
        /// </summary>
        public double UpdateCurrentProgressValue
        {
            get => updateCurrentProgressValue;
            set => Set(ref updateCurrentProgressValue, value);
        }

        public virtual bool IsCheckForUpdatesEnabled => !IsUpdateInProgress;

        public void CheckForUpdates()
        {
            // A call made while an update runs does nothing. The started task is not awaited, so
            // the call returns at once and progress arrives through the subscriptions.
            if (IsCheckForUpdatesEnabled)
            {
                autoUpdaterManager.StartManualUpdateProcessAsync(UpdateStartedFrom.Settings).Forget();
            }
        }

        /// <summary>
        /// Shows the licence of <paramref name="userAccount"/>.
        /// </summary>
        public void UpdateLicenseText(UserAccount userAccount)
        {
            LicenseText = GetLicenseName(userAccount);
            // UserEmail has no backing field, so it is re-announced here to make the view read it
            // again.
            NotifyOfPropertyChange(nameof(UserEmail));
        }

        public abstract string GetLicenseName(UserAccount userAccount);

        public abstract void NavigateToApplicationKnowledgebase();

        public abstract void NavigateToLearnCenterForLorvino();

        public abstract void NavigateToContactSupport();

        public abstract void NavigateToSyncedPrezis();

        public virtual void Dispose()
        {
            subscriptions.DisposeAll();
            subscriptions.Clear();
        }

        /// <summary>
        /// Shows how far the update running has got.
        /// </summary>
        protected virtual void HandleUpdateProgress(ApplicationUpdateProgress progress)
        {
            UpdateCurrentStep = progress.EventType;
            UpdateCurrentProgressValue = progress.Progress;
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Base initialization runs first; the licence is then read from whatever account
            // storage holds at that moment.
            await base.OnInitializeAsync(cancellationToken);
            UpdateLicenseText(preferencesDataStorage.UserAccount);
        }

        private void HandleUpdateProgressChanged(ApplicationUpdateProgress progress)
        {
            HandleUpdateProgress(progress);
            // Only the Installed step sets the flag, and nothing here clears it, so it stays true
            // for the rest of this view model's life.
            if (progress.EventType == ApplicationUpdateEventType.Installed)
            {
                IsUpdateInstalled = true;
            }
        }
    }
}
