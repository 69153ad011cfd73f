/*
 * Extends the home-screen card with a get-started popup whose visibility combines a
 * target-visibility flag with the onboarding state pushed by the onboarding provider. The
 * provider's state stream sets OnboardingFinished, and ClosePopup marks onboarding finished and
 * clears the provider's flag. Both property setters also raise change notifications for
 * IsPopupVisible. Construction, closing the popup and following the training link each write a
 * structured log entry tagged with the get-started feature.
 */
using System;
using System.Collections.Generic;
using JalleRio.Windows.Common;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.ViewModels;

namespace Lorvino.Pitch.ViewModels
{
    public class PitchOnboardingLorvinoCardViewModel : PitchLorvinoCardViewModel, ILinkRequestFunctionality
    {
        /// <summary>
        /// Holds the provider subscription so Dispose can end it.
        /// </summary>
        private readonly List<IDisposable> subscriptions;

        private readonly IStructuredLogging structuredLogging;
        private readonly IPitchOnboardingProvider onBoardingProvider;

        /// <summary>
        /// Compared by exact string equality in LinkRequested; only this link is logged.
        /// </summary>
        private const string CourseLink = "https://training.example/business/workshop/";

        private bool onboardingFinished;
        /// <summary>
        /// Starts true so the popup depends only on the onboarding state until a view hides the
        /// target.
        /// </summary>
        private bool targetVisible = true;

        public PitchOnboardingLorvinoCardViewModel(
            LorvinoDescriptor lorvinoDescriptor,
            ILorvinoThumbnailLoader lorvinoThumbnailLoader,
            IPermissionHandler permissionHandler,
            IHomeScreenLoggingHelper homeScreenLoggingHelper,
            ICustomIntervalFormatter customIntervalFormatter,
            IConnectionHealthChecker connectionHealthChecker,
            ISyncManager syncManager,
            IChildWindowStatusMonitor childWindowStatusMonitor,
            ITranslationManager translationManager,
            ILocalizationManager localizationManager,
            IFolderStore folderStore,
            ISchedulerHelper schedulerHelper,
            IPitchOnboardingProvider onBoardingProvider,
            IStructuredLogging structuredLogging,
            ILocalCancellationCoordinator cancellationCoordinatorForExit,
            IPitchPreferencesDataStorage preferencesDataStorage,
            IPresenterViewOptionViewModel extraPresentOptionsViewModel,
            IProductCapabilities productCapabilities)
            : base(lorvinoDescriptor,
                lorvinoThumbnailLoader,
                permissionHandler,
                homeScreenLoggingHelper,
                customIntervalFormatter,
                connectionHealthChecker,
                syncManager,
                childWindowStatusMonitor,
                translationManager,
                localizationManager,
                folderStore,
                schedulerHelper,
                cancellationCoordinatorForExit,
                preferencesDataStorage,
                extraPresentOptionsViewModel,
                productCapabilities)
        {
            this.structuredLogging = structuredLogging;
            this.onBoardingProvider = onBoardingProvider;
            // Logged on every construction, before subscribing, so each card created records one
            // popup-init event.
            LogOnboardingPopupInit();

            subscriptions = new List<IDisposable>
            {
                onBoardingProvider.OnboardingStateChanged.Subscribe(onboardingEnabledState =>
                {
                    // The mapping is inverted: an enabled state means onboarding is not finished.
                    // For example, true from the provider makes OnboardingFinished false and the
                    // popup visible if the target is.
                    OnboardingFinished = !onboardingEnabledState;
                }),
            };
        }

        public void ClosePopup()
        {
            // Hides the popup locally at once, then clears the stored flag; if the provider's
            // stream later pushes false, the setter sees no change and raises nothing.
            OnboardingFinished = true;
            onBoardingProvider.ClearOnboardingFlag();
            LogOnboardingPopupCloseClicked();
        }

        public bool OnboardingFinished
        {
            get => onboardingFinished;
            set
            {
                // Returns early on an unchanged value so IsPopupVisible notifications fire only on
                // real changes.
                if (onboardingFinished == value)
                {
                    return;
                }

                onboardingFinished = value;
                NotifyOfPropertyChange(nameof(OnboardingFinished));
                NotifyOfPropertyChange(nameof(IsPopupVisible));
            }
        }

        public bool TargetVisible
        {
            get => targetVisible;
            set
            {
                if (targetVisible == value)
                {
                    return;
                }

                targetVisible = value;
                NotifyOfPropertyChange(nameof(TargetVisible));
                NotifyOfPropertyChange(nameof(IsPopupVisible));
            }
        }

        /// <summary>
        /// For example, TargetVisible true and OnboardingFinished false gives true; either other
        /// value hides the popup.
        /// </summary>
        public bool IsPopupVisible => TargetVisible && !OnboardingFinished;

        public override void Dispose()
        {
            base.Dispose();
            // Ends the onboarding-state subscription so the provider no longer updates this card.
            subscriptions.DisposeAll();
        }

        public void LinkRequested(string uri)
        {
            // Any other URI is ignored here.
            if (uri == CourseLink)
            {
                LogOnboardingTutorialClickedEvent();
            }
        }

        /// <summary>
        /// Shared by the three log helpers; each entry gets the get-started feature tag before it
        /// is written.
        /// </summary>
        private void LogOnboardingEvent(ActionLogFieldValues action, ObjectLogFieldValues @object, TriggerLogFieldValues trigger)
        {
            structuredLogging.CreateLogEntry(action, @object, trigger)
                .WithFeature(FeatureLogFieldValues.GetStartedExperience)
                .Log();
        }

        private void LogOnboardingPopupInit()
        {
            LogOnboardingEvent(ActionLogFieldValues.Initialize, ObjectLogFieldValues.GetStartedPopup, TriggerLogFieldValues.ScreenOpening);
        }

        private void LogOnboardingTutorialClickedEvent()
        {
            LogOnboardingEvent(ActionLogFieldValues.Click, ObjectLogFieldValues.GotToTrainingVideo, TriggerLogFieldValues.UserEvent);
        }

        private void LogOnboardingPopupCloseClicked()
        {
            LogOnboardingEvent(ActionLogFieldValues.Click, ObjectLogFieldValues.GetStartedPopopClose, TriggerLogFieldValues.UserEvent);
        }
    }
}
