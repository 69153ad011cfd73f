/*
 * Extends the shared application initializer with pitch-specific logging and background startup
 * work. ConfigureLogger runs the base setup first, then initializes the pitch editor logging
 * manager with the logger, platform information, connection health checker and preference storage,
 * and subscribes it to culture changes. Initialize runs the base initialization and then hands two
 * jobs to the scheduler helper: gathering system information and caching the editor's web assets
 * from the executable folder.
 */
using System;
using System.IO;
using System.Reactive.Threading.Tasks;
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Common.Core.Interfaces;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Accounts;
using JalleRio.Windows.Core.Models.User;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Core.ViewModels.Models;
using JalleRio.Windows.Desktop.Utils;
using JalleRio.Windows.Core.Utils;

namespace Lorvino.Pitch.Utils.App
{
    public class PitchApplicationInitializer : ApplicationInitializer
    {
        private readonly IPitchEditorLoggingManager pitchEditorLoggingManager;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly IPreferencesDataStorage preferencesDataStorage;
        private readonly ILogger logger;
        private readonly ILocalizationManager localizationManager;
        private readonly ICachingFileManager cachingFileManager;
        private readonly ISchedulerHelper schedulerHelper;
        private readonly ISystemInfoProvider systemInfoProvider;

        /// <summary>
        /// Most dependencies go straight to the base class; the pitch editor logging manager,
        /// caching file manager and system info provider are used only here, and several
        /// dependencies given to the base are also kept locally for ConfigureLogger and Initialize.
        /// </summary>
        public PitchApplicationInitializer(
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
            IPitchEditorLoggingManager pitchEditorLoggingManager,
            IConnectionHealthCheckerManager connectionHealthCheckerManager,
            ICachingFileManager cachingFileManager,
            ISchedulerHelper schedulerHelper,
            ISystemInfoProvider systemInfoProvider)
            : base(connectionHealthChecker, preferencesDataStorage, hsLoggerHandler, environmentInfoProvider, cefRuntime, pdomServiceProvider, embeddedResourceManager, loggingManager, logger, deviceIdProvider, userAuthenticator, userStoragePathProvider, localizationManager, applicationDataUpdater, connectionHealthCheckerManager, schedulerHelper)
        {
            this.connectionHealthChecker = connectionHealthChecker;
            this.preferencesDataStorage = preferencesDataStorage;
            this.logger = logger;
            this.localizationManager = localizationManager;
            this.pitchEditorLoggingManager = pitchEditorLoggingManager;
            this.cachingFileManager = cachingFileManager;
            this.schedulerHelper = schedulerHelper;
            this.systemInfoProvider = systemInfoProvider;
        }

        public override string LogCategory => "desktop_pitch_structured";

        public override void ConfigureLogger()
        {
            base.ConfigureLogger();
            // Platform information is read only after the base logger setup has run.
            var platformInformation = GetLoggerPlatformInformation();
            pitchEditorLoggingManager.Initialize(logger, platformInformation, connectionHealthChecker, preferencesDataStorage);
            // The logging manager is passed as the observer, so each later culture change is
            // pushed to it.
            localizationManager.CultureChanged.Subscribe(pitchEditorLoggingManager);
        }

        public override void Initialize()
        {
            base.Initialize();

            // Both jobs go through the scheduler instead of running inline, so Initialize does not
            // wait for system information or file caching, and no order between the two jobs is
            // set here.
            schedulerHelper.ScheduleTaskToRun(() => { systemInfoProvider.Initialize(); });
            schedulerHelper.ScheduleTaskToRun(() => { CacheEditorFiles(); });
        }

        /// <summary>
        /// Caches editor assets by folder and extension relative to the executable directory: .js
        /// in editor\lib, .css in editor\css, .woff in editor\fonts, and .js in editor itself. The
        /// call for the editor folder itself passes false for the flag that the other three set to
        /// true.
        /// </summary>
        public virtual void CacheEditorFiles()
        {
            var assemblyPath = AssemblyHelper.GetExecutingAssemblyDirectoryPath();
            cachingFileManager.CacheFilesInFolder(Path.Combine(assemblyPath, "editor\\lib"), true, ".js");
            cachingFileManager.CacheFilesInFolder(Path.Combine(assemblyPath, "editor\\css"), true, ".css");
            cachingFileManager.CacheFilesInFolder(Path.Combine(assemblyPath, "editor\\fonts"), true, ".woff");
            cachingFileManager.CacheFilesInFolder(Path.Combine(assemblyPath, "editor"), false, ".js");
        }
    }
}
