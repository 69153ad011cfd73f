using System;
using JalleRio.Windows.Common.Core.Interfaces;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Utils.Preferences;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Logging;

namespace JalleRio.Windows.Core.Utils
{
    /// <summary>
    /// Prepares the program's services when the main shell starts: reads the stored preferences,
    /// configures the logger, sets up the browser runtime and starts the background data update.
    /// </summary>
    public abstract class ApplicationInitializer : IApplicationInitializer
    {
        private readonly IPreferencesDataStorage preferencesDataStorage;
        private readonly IEnvironmentInfoProvider environmentInfoProvider;
        private readonly ICefRuntime cefRuntime;
        private readonly ILogger logger;
        private readonly IDeviceIdProvider deviceIdProvider;
        private readonly IApplicationDataUpdater applicationDataUpdater;
        private readonly ISchedulerHelper schedulerHelper;

        /// <summary>
        /// One id per run of the program, in every log record of the run.
        /// </summary>
        private readonly string sessionId = Guid.NewGuid().ToString("N");

        protected ApplicationInitializer(
            IConnectionHealthChecker connectionHealthChecker,
            IPreferencesDataStorage preferencesDataStorage,
            IHsLoggerHandler hsLoggerHandler,
            IEnvironmentInfoProvider environmentInfoProvider,
            ICefRuntime cefRuntime,
            IPdomServiceProvider pdomServiceProvider,
            IEmbeddedResourceManager embeddedResourceManager,
            ILoggingManager loggingManager,
            ILogger logger,
            IDeviceIdProvider deviceIdProvider,
            IUserAuthenticator userAuthenticator,
            IUserStoragePathProvider userStoragePathProvider,
            ILocalizationManager localizationManager,
            IApplicationDataUpdater applicationDataUpdater,
            IConnectionHealthCheckerManager connectionHealthCheckerManager,
            ISchedulerHelper schedulerHelper)
        {
            this.preferencesDataStorage = preferencesDataStorage;
            this.environmentInfoProvider = environmentInfoProvider;
            this.cefRuntime = cefRuntime;
            this.logger = logger;
            this.deviceIdProvider = deviceIdProvider;
            this.applicationDataUpdater = applicationDataUpdater;
            this.schedulerHelper = schedulerHelper;
        }

        /// <summary>
        /// Category name under which the program's structured logs are written.
        /// </summary>
        public abstract string LogCategory { get; }

        /// <summary>
        /// Runs before the shell reads the sign-in state (which comes from the stored preferences).
        /// </summary>
        public virtual void Initialize()
        {
            // The stored account is read first, so the sign-in state and the first log records
            // already know the user.
            (preferencesDataStorage as PreferencesDataStorage)?.Initialize();
            ConfigureLogger();
            cefRuntime.Initialize();
            schedulerHelper.ScheduleTaskToRun(applicationDataUpdater.UpdateDataAsync);
        }

        /// <summary>
        /// Starts the run's log with its category and platform information.
        /// </summary>
        public virtual void ConfigureLogger()
        {
            var info = GetLoggerPlatformInformation();
            logger.Info(LogType.Diagnostics,
                $"{LogCategory}: started, app {info.AppVersion}, os {info.OsVersion}, device {info.DeviceId}, session {info.SessionId}");
        }

        public virtual LoggerPlatformInformation GetLoggerPlatformInformation()
        {
            return new LoggerPlatformInformation(Environment.OSVersion.VersionString, environmentInfoProvider.AppVersion,
                deviceIdProvider.DeviceId, sessionId);
        }
    }
}
