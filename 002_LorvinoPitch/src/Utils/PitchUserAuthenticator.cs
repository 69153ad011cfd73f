/*
 * Configures the shared user authenticator for this app. It passes all its dependencies to the
 * base class and overrides three timing values: a 30-minute normal refresh, a 5-minute refresh
 * when the Lorvino auth or the user account is invalid, and a 30-second wait for connectivity
 * after sleep.
 */
namespace Lorvino.Pitch.Utils
{
    using System;

    using Interfaces;
    using global::Lorvino.Pitch.Interfaces;

    using JalleRio.Windows.Common.Interfaces;
    using JalleRio.Windows.Common.Services.Interfaces;
    using JalleRio.Windows.Core.Interfaces;
    using JalleRio.Windows.Core.Interfaces.Logging;
    using JalleRio.Windows.Core.Interfaces.Platform;
    using JalleRio.Windows.Core.Interfaces.Lorvino;
    using JalleRio.Windows.Core.Utils;
    using JalleRio.Windows.Services.Fluent;

    using IEnvironmentInfoProvider = JalleRio.Windows.Core.Interfaces.Platform.IEnvironmentInfoProvider;

    public class PitchUserAuthenticator : UserAuthenticator, IPitchUserAuthenticator
    {
        private readonly IPreferencesDataStorage preferencesDataStorage;

        public PitchUserAuthenticator(
            IUserService userService,
            IPreferencesDataStorage preferencesDataStorage,
            ILoginLoggingHelper loginLoggingHelper,
            ICsrfTokenProvider csrfTokenProvider,
            ILorvinoStore lorvinoStore,
            IEnvironmentInfoProvider environmentInfoProvider,
            IGlobalCancellationCoordinator globalCancellationCoordinator,
            ITranslationManager translationManager,
            IFolderStore folderStore,
            IServiceTokenStore serviceTokenStore,
            IConnectionHealthChecker connectionHealthChecker,
            ISchedulerHelper schedulerHelper)
    : base(userService, preferencesDataStorage, loginLoggingHelper, csrfTokenProvider, lorvinoStore,
                   environmentInfoProvider, globalCancellationCoordinator, translationManager, folderStore,
                   serviceTokenStore, connectionHealthChecker, schedulerHelper)
        {
            // Keeps its own reference to the preferences storage, which is also handed to the base
            // constructor.
            this.preferencesDataStorage = preferencesDataStorage;
        }

        /// <summary>
        /// The arguments are hours, minutes and seconds, so this is 30 minutes.
        /// </summary>
        protected override TimeSpan NormalRefreshInterval { get; } = new TimeSpan(0, 30, 0);

        /// <summary>
        /// This is shorter than the normal interval, so an invalid state is retried six times as
        /// often.
        /// </summary>
        protected override TimeSpan RefreshIntervalWhenLorvinoAuthInvalidOrUserAccountInvalid { get; } =
            new TimeSpan(0, 5, 0);

        /// <summary>
        /// A read-only auto-property, initialized once per instance like the two intervals above.
        /// </summary>
        protected override TimeSpan WaitingForConnectToInternetAfterSleepTimeSpan { get; } =
            TimeSpan.FromSeconds(30);
    }
}
