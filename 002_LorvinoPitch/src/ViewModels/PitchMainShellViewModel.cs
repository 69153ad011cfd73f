/*
 * Acts as the main window shell. It picks which licence-expiry dialog to show when the account
 * changes and passes custom-scheme URLs, from startup and from later activations, to the scheme
 * handler. It also decides whether the window may close. While the auto-update manager reports a
 * running update, CanClose refuses and shows a warning dialog. The answer either hides the shell
 * until the update ends or forces an immediate close. IsHidden and IsForcedClosing are the shared
 * flags that let those later TryClose calls pass, and RestoreHiddenShellIfNeeded undoes the hidden
 * state together with its pending close.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Enums;
using Lorvino.Pitch.Models.Update;
using Lorvino.Pitch.ViewModels;
using JalleRio.Windows.Common;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Interfaces;

namespace Lorvino.Pitch.ViewModels
{
    public class PitchMainShellViewModel : MainShellViewModel
    {
        private readonly IPitchAppScheme lorvinoScheme;
        private readonly IPitchDialogDisplayer dialogDisplayer;
        private readonly IPitchAutoUpdateManager autoUpdateManager;
        private readonly IPitchMainMenuViewModel pitchMainMenuViewModel;
        private readonly IPitchExpirationNotificationBarViewModel trialNotificationBarViewModel;
        private readonly IPitchOnboardingProvider pitchOnboardingProvider;
        private readonly IPreferencesDataStorage preferencesDataStorage;
        private readonly IPitchUserAuthenticator userAuthenticator;
        private readonly IViewManager viewManager;
        private readonly ISingleExecutor exitExecutor;
        private readonly IUriNavigator uriNavigator;
        private readonly IPitchTemplateUpdater templateUpdater;

        /// <summary>
        /// True while the shell is hidden waiting for an update to finish; it makes
        /// IsMainShellClosable return true so the pending TryClose succeeds.
        /// </summary>
        private bool isHidden;
        /// <summary>
        /// Subscription that closes the app once the update stops; it is disposed and nulled in
        /// both Dispose and RestoreHiddenShellIfNeeded so a restored shell is not closed later.
        /// </summary>
        private IDisposable closeAppAfterUpdateSubscription;

        public PitchMainShellViewModel(
            ISplashScreenViewModel splashScreenViewModel,
            IStartViewModel startViewModel,
            IFileManager fileManager,
            IApplicationInitializer applicationInitializer,
            IPitchUserAuthenticator userAuthenticator,
            IViewManager viewManager,
            IConnectionHealthChecker connectionHealthChecker,
            IGlobalCancellationCoordinator globalCancellationCoordinator,
            IHomeViewModel homeViewModel,
            IPitchDialogDisplayer dialogDisplayer,
            IPitchAutoUpdateManager autoUpdateManager,
            IPitchAppScheme lorvinoScheme,
            IPitchMainMenuViewModel pitchMainMenuViewModel,
            IDialogStackViewModel dialogStackViewModel,
            IEditorLoadingTimeMonitoring editorLoadingTimeMonitoring,
            IPreferencesDataStorage preferencesDataStorage,
            IStructuredLogging structuredLogging,
            IPitchExpirationNotificationBarViewModel trialNotificationBarViewModel,
            ISchedulerHelper schedulerHelper,
            IPitchOnboardingProvider pitchOnboardingProvider,
            ISingleExecutor exitExecutor,
            IUriNavigator uriNavigator,
            IPitchTemplateUpdater templateUpdater)
            : base(splashScreenViewModel,
                startViewModel,
                fileManager,
                applicationInitializer,
                userAuthenticator,
                viewManager,
                connectionHealthChecker,
                globalCancellationCoordinator,
                homeViewModel,
                dialogDisplayer,
                autoUpdateManager,
                dialogStackViewModel,
                editorLoadingTimeMonitoring,
                preferencesDataStorage,
                structuredLogging,
                schedulerHelper)
        {
            this.viewManager = viewManager;
            this.dialogDisplayer = dialogDisplayer;
            this.autoUpdateManager = autoUpdateManager;
            this.lorvinoScheme = lorvinoScheme;
            this.pitchMainMenuViewModel = pitchMainMenuViewModel;
            this.preferencesDataStorage = preferencesDataStorage;
            this.trialNotificationBarViewModel = trialNotificationBarViewModel;
            this.pitchOnboardingProvider = pitchOnboardingProvider;
            this.userAuthenticator = userAuthenticator;
            this.exitExecutor = exitExecutor;
            this.uriNavigator = uriNavigator;
            this.templateUpdater = templateUpdater;
            // Registers the custom URL scheme when the shell is built, before AfterStartup and
            // AcceptStringDataAsync hand scheme URLs to Evaluate.
            lorvinoScheme.RegisterSchemeIfNotPresent();
        }

        public bool IsHidden
        {
            get => isHidden;
            private set
            {
                if (isHidden != value)
                {
                    isHidden = value;
                    NotifyOfPropertyChange(nameof(IsHidden));
                }
            }
        }

        /// <summary>
        /// Set only when the user declines to wait for a running update; it lets the TryClose that
        /// follows pass IsMainShellClosable.
        /// </summary>
        public bool IsForcedClosing { get; private set; }

        public override async Task HandleLicenseUpdatedAsync(UserAccount userAccount)
        {
            var dialogType = DetermineLicenseType(userAccount);

            // First closes whichever expiry dialog no longer matches the account, then shows the
            // matching one. For an expired trial, the licence-expired dialog is closed if it is
            // top-most and the trial dialog is shown unless it is already visible.
            if (dialogType != PitchLicenseDialogType.Trial)
            {
                DialogStackViewModel.CloseIfTopMostDialog<IPitchTrialExpiredDialogViewModel>();
            }

            if (dialogType != PitchLicenseDialogType.Pro)
            {
                DialogStackViewModel.CloseIfTopMostDialog<IPitchLicenseExpiredDialogViewModel>();
            }

            switch (dialogType)
            {
                case PitchLicenseDialogType.Pro:
                    if (!DialogStackViewModel.IsDialogVisible<IPitchLicenseExpiredDialogViewModel>())
                    {
                        await dialogDisplayer.ShowLicenseExpiredDialogAsync(userAccount, !IsLoggedIn);
                    }

                    break;

                case PitchLicenseDialogType.Trial:
                    if (!DialogStackViewModel.IsDialogVisible<IPitchTrialExpiredDialogViewModel>())
                    {
                        await dialogDisplayer.ShowTrialExpiredDialogAsync(userAccount, !IsLoggedIn);
                    }

                    break;

                case PitchLicenseDialogType.Generic:
                    var isLicensedForPitch = userAuthenticator.GetLicenseData(userAccount.Pitch).HasLicense;
                    var isLicensedForCore = userAuthenticator.GetLicenseData(userAccount.Core).HasLicense;
                    // The flag is true only when the account holds a core licence but none for
                    // this app; for example, core licensed and this app unlicensed gives true.
                    // Choosing the go-to action then opens the core app.
                    var dialogResult = await dialogDisplayer.ShowLicenseExpirationDialogAsync(userAccount, isLicensedForCore && !isLicensedForPitch);
                    if (dialogResult.SelectedAction == LicenseDialogUserAction.GotoLorvino)
                    {
                        uriNavigator.TryNavigateToCoreApp();
                    }

                    break;

                case PitchLicenseDialogType.None:
                    break;
            }
        }

        /// <summary>
        /// Checks run in a fixed order, so an expired trial wins over an expired paid licence and
        /// both win over the signed-out case. A null account, or one without licence information,
        /// fails both expiry checks and can only yield Generic or None.
        /// </summary>
        private PitchLicenseDialogType DetermineLicenseType(UserAccount userAccount)
        {
            if (HasExpiredTrial(userAccount))
            {
                return PitchLicenseDialogType.Trial;
            }

            if (HasExpiredLicense(userAccount))
            {
                return PitchLicenseDialogType.Pro;
            }

            if (!IsLoggedIn && !userAuthenticator.IsUserAllowedToRunDesktop)
            {
                return PitchLicenseDialogType.Generic;
            }

            return PitchLicenseDialogType.None;
        }

        private bool HasExpiredTrial(UserAccount userAccount)
        {
            return userAccount?.EffectiveLicenseInformation?.IsExpired == true && userAccount.EffectiveLicenseInformation.IsInTrial;
        }

        private bool HasExpiredLicense(UserAccount userAccount)
        {
            // An expired licence counts here only when IsInTrial is false, the complement of
            // HasExpiredTrial.
            return userAccount?.EffectiveLicenseInformation?.IsExpired == true && userAccount.EffectiveLicenseInformation.IsInTrial == false;
        }

        public IPitchMainMenuViewModel Menu => pitchMainMenuViewModel;

        public IPitchExpirationNotificationBarViewModel TrialNotificationBarViewModel => trialNotificationBarViewModel;

        /// <summary>
        /// Runs the base pre-initialisation first, then re-arms the trial bar's close state and
        /// refreshes whether onboarding is enabled; this happens on start and again after each
        /// login.
        /// </summary>
        public override async Task PreInitialization(bool afterLogin)
        {
            await base.PreInitialization(afterLogin);
            trialNotificationBarViewModel.ResetCloseClicked();
            await pitchOnboardingProvider.UpdateOnboardingEnabledAsync();
        }

        public override Task AcceptStringDataAsync(string stringData)
        {
            // Evaluates the data synchronously; the returned task is already complete.
            lorvinoScheme.Evaluate(stringData);
            return Task.Delay(0);
        }

        public override void AfterStartup()
        {
            lorvinoScheme.Evaluate(Application.Current.GetInitialSchemeUrl());
            // Cleared after evaluation so the initial URL is not processed a second time.
            Application.Current.ClearInitialSchemeUrl();
        }

        /// <summary>
        /// Reports no file as droppable, and FilesDroppedAsync below throws NotSupportedException,
        /// so this shell does not accept drops.
        /// </summary>
        public override bool IsAnyFileDroppableCurrently(IEnumerable<string> files) => false;

        public override Task FilesDroppedAsync(IEnumerable<string> files)
        {
            throw new NotSupportedException();
        }

        public override void Dispose()
        {
            base.Dispose();
            pitchMainMenuViewModel.Dispose();
            closeAppAfterUpdateSubscription?.Dispose();
            closeAppAfterUpdateSubscription = null;
            templateUpdater.Dispose();
        }

        public override void CanClose(Action<bool> callback)
        {
            // Answers the close request at once; when the answer is false, a warning dialog may
            // have been started in the background.
            callback.Invoke(IsMainShellClosable());
        }

        public virtual bool IsMainShellClosable()
        {
            // The hidden and forced-closing states come from the update dialog's earlier answer,
            // so the TryClose it triggers must pass here instead of showing the warning again.
            if (IsHidden || IsForcedClosing)
            {
                return true;
            }

            // Reads the update state with false and null as fallbacks. Closing is refused only
            // when an update is both running and described by update info; for example, running
            // with no info lets the window close.
            var isUpdateInProgress = autoUpdateManager.IsUpdateInProgressChanged.TakeFirstImmediatelyWithFallback(false);
            var updateAvailable = autoUpdateManager.UpdateAvailableStream.TakeFirstImmediatelyWithFallback(null);

            if (isUpdateInProgress && updateAvailable != null)
            {
                // Started without awaiting because CanClose must answer immediately; the dialog's
                // result closes the shell later.
                ShowUpdateInProgressWarningAsync(updateAvailable).Forget();

                return false;
            }

            return true;
        }

        public virtual async Task ShowUpdateInProgressWarningAsync(PitchUpdateInfo updateInfo)
        {
            // Returns when the executor is already held, so repeated close attempts while the
            // dialog is open do not open another one.
            if (!exitExecutor.TryToAcquire())
            {
                return;
            }

            using (var updateProgressDialog = dialogDisplayer.ShowUpdateDialog(UpdateProgressDialogState.UpdateIsInProgress, updateInfo.UpdateVersion))
            {
                var result = await updateProgressDialog.WaitForResultAsync();

                if (result.Interaction == PitchUpdateUserInteractions.ContinueUpdate)
                {
                    // On continue, the shell is hidden and closes once IsUpdateInProgressChanged
                    // reports false; IsHidden makes that TryClose pass.
                    IsHidden = true;
                    closeAppAfterUpdateSubscription = autoUpdateManager.IsUpdateInProgressChanged.Where(updating => updating == false)
                        .Subscribe(_ => TryClose());
                }
                else
                {
                    // Any other answer closes immediately, bypassing the update check through
                    // IsForcedClosing.
                    IsForcedClosing = true;
                    TryClose();
                }

                // Released after the chosen path has run, still inside the using block, so a later
                // close request can show the dialog again.
                exitExecutor.Release();
            }
        }

        /// <summary>
        /// Brings back a shell hidden for an update and drops the pending close, so the shell stays
        /// open after the update ends; does nothing when the shell is not hidden.
        /// </summary>
        public void RestoreHiddenShellIfNeeded()
        {
            if (IsHidden)
            {
                IsHidden = false;
                closeAppAfterUpdateSubscription?.Dispose();
                closeAppAfterUpdateSubscription = null;
            }
        }
    }
}
