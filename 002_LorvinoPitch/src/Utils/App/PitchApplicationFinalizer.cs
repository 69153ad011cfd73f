/*
 * Runs the shared application shutdown and then carries out any restart that was requested during
 * the session. The base finalizer gets every shared service and does the exit work, and this
 * subclass only keeps the restarter and calls it once that work ends. The restart call sits in a
 * finally block, so it runs even when the base shutdown throws, and that exception still reaches
 * the caller afterwards.
 */
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Common.Core.Interfaces;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Utils.App;

namespace Lorvino.Pitch.Utils.App
{
    public class PitchApplicationFinalizer : ApplicationFinalizer
    {
        /// <summary>
        /// Decides at the end of shutdown whether the process starts again, so a restart must be
        /// requested on it before exit.
        /// </summary>
        private readonly IPitchApplicationRestarter applicationRestarter;

        public PitchApplicationFinalizer(
            ICefRuntime cefRuntime,
            IPreferencesDataStorage preferencesDataStorage,
            IHsLoggerHandler hsLoggerHandler,
            ILorvinoStore lorvinoStore,
            IConnectionHealthChecker connectionHealthChecker,
            IMainShellViewModel mainShellViewModel,
            IUserAuthenticator userAuthenticator,
            ILoggingManager loggingManager,
            IGlobalCancellationCoordinator globalCancellationCoordinator,
            IDiagnosticsLoggingHelper diagnosticsLoggingHelper,
            IAutoUpdateManager autoUpdaterManager,
            IUserLorvinoFirstLoadingStatus userLorvinoFirstLoadingStatus,
            IUnneededRemoteLorvinoRemover unneededRemoteLorvinoRemover,
            IPitchApplicationRestarter applicationRestarter) 
            : base(cefRuntime, preferencesDataStorage, hsLoggerHandler, lorvinoStore, connectionHealthChecker, mainShellViewModel, userAuthenticator, loggingManager, globalCancellationCoordinator, diagnosticsLoggingHelper, autoUpdaterManager, userLorvinoFirstLoadingStatus, unneededRemoteLorvinoRemover)
        {
            this.applicationRestarter = applicationRestarter;
        }

        /// <summary>
        /// Base shutdown runs first and the restart check second, so a new instance launches only
        /// after the old one has done its cleanup.
        /// </summary>
        public override void OnApplicationExit()
        {
            try
            {
                base.OnApplicationExit();
            }
            finally 
            {
                // Does nothing when no restart was requested.
                this.applicationRestarter.RestartApplicationIfNeeded();
            }
        }
    }
}
