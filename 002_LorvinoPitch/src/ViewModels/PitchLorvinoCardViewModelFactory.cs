/*
 * Builds the view model for each presentation card on the home screen. The constructor receives
 * every service the cards need and keeps it in a field. Create passes those same instances to each
 * new card, adding only the descriptor from the creation arguments and a cancellation coordinator
 * for exit. Presentations that the onboarding provider recognises get the onboarding card type,
 * and every other presentation gets PitchLorvinoCardViewModel. The argument lists here must
 * therefore stay in step with both card constructors.
 */
using JalleRio.Windows.Common.App;
using JalleRio.Windows.Common.Factory;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.ViewModels;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Core.ViewModels.Factory;

namespace Lorvino.Pitch.ViewModels
{
    /// <summary>
    /// Callers get back ILorvinoCardViewModel, so the concrete card type chosen in Create is not
    /// exposed through the return type.
    /// </summary>
    public class PitchLorvinoCardViewModelFactory : IObjectFactory<ILorvinoCardViewModel, LorvinoCardViewModelCreationArgs>
    {
        /// <summary>
        /// These are held for the factory's lifetime, and every card it creates receives the same
        /// references.
        /// </summary>
        private readonly ILorvinoThumbnailLoader lorvinoThumbnailLoader;
        private readonly IPermissionHandler permissionHandler;
        private readonly IHomeScreenLoggingHelper homeScreenLoggingHelper;
        private readonly ICustomIntervalFormatter customIntervalFormatter;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly ISyncManager syncManager;
        private readonly IChildWindowStatusMonitor childWindowStatusMonitor;
        private readonly ITranslationManager translationManager;
        private readonly ILocalizationManager localizationManager;
        private readonly IFolderStore folderStore;
        private readonly IPitchPreferencesDataStorage preferencesDataStorage;
        private readonly ISchedulerHelper schedulerHelper;
        /// <summary>
        /// Used in Create to decide which card type to build, and also passed into onboarding
        /// cards.
        /// </summary>
        private readonly IPitchOnboardingProvider onBoardingProvider;
        private readonly IStructuredLogging structuredLogging;
        /// <summary>
        /// A coordinator is requested from this on every Create call, not once in the constructor.
        /// </summary>
        private readonly ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory;
        /// <summary>
        /// One option view model that every card from this factory receives as its presenter view
        /// option.
        /// </summary>
        private readonly IPresenterViewOptionViewModel extraPresentOptionsViewModel;
        private readonly IProductCapabilities productCapabilities;

        public PitchLorvinoCardViewModelFactory(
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
            IPitchPreferencesDataStorage preferencesDataStorage,
            ISchedulerHelper schedulerHelper,
            IPitchOnboardingProvider onBoardingProvider,
            IStructuredLogging structuredLogging,
            ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory,
            IPresenterViewOptionViewModel extraPresentOptionsViewModel,
            IProductCapabilities productCapabilities)
        {
            this.lorvinoThumbnailLoader = lorvinoThumbnailLoader;
            this.permissionHandler = permissionHandler;
            this.homeScreenLoggingHelper = homeScreenLoggingHelper;
            this.customIntervalFormatter = customIntervalFormatter;
            this.connectionHealthChecker = connectionHealthChecker;
            this.syncManager = syncManager;
            this.childWindowStatusMonitor = childWindowStatusMonitor;
            this.translationManager = translationManager;
            this.localizationManager = localizationManager;
            this.folderStore = folderStore;
            this.preferencesDataStorage = preferencesDataStorage;
            this.schedulerHelper = schedulerHelper;
            this.onBoardingProvider = onBoardingProvider;
            this.structuredLogging = structuredLogging;
            this.localCancellationCoordinatorFactory = localCancellationCoordinatorFactory;
            this.extraPresentOptionsViewModel = extraPresentOptionsViewModel;
            this.productCapabilities = productCapabilities;
        }

        /// <summary>
        /// Only LorvinoDescriptor is read from the arguments; all other inputs are the stored
        /// services.
        /// </summary>
        public ILorvinoCardViewModel Create(LorvinoCardViewModelCreationArgs args)
        {
            // Requested with CancellationReason.Exit and passed to the card as its coordinator for
            // exit. Whether repeated calls share one instance depends on the coordinator factory.
            var cancellationCoordinatorForExit =
                localCancellationCoordinatorFactory.GetLocalCancellationCoordinator(CancellationReason.Exit);

            // Onboarding presentations get PitchOnboardingLorvinoCardViewModel, which also takes
            // the onboarding provider and structured logging; all others get the plain Pitch card.
            if (onBoardingProvider.IsOnboardingLorvino(args.LorvinoDescriptor))
            {
                // The onboarding constructor takes the provider and structured logging after
                // schedulerHelper and before the coordinator. Its arguments are positional, in a
                // different order from the plain card's.
                return new PitchOnboardingLorvinoCardViewModel(
                    args.LorvinoDescriptor,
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
                    onBoardingProvider,
                    structuredLogging,
                    cancellationCoordinatorForExit,
                    preferencesDataStorage,
                    extraPresentOptionsViewModel,
                    productCapabilities);
            }

            // The arguments follow the PitchLorvinoCardViewModel constructor order, with the
            // coordinator before preferencesDataStorage. The onboarding provider and structured
            // logging are not passed.
            return new PitchLorvinoCardViewModel(
                args.LorvinoDescriptor,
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
                productCapabilities);
        }
    }
}
