/*
 * Disposes the program's long-lived services one after another on the calling thread when
 * OnApplicationExit is called, then shuts the browser runtime down and releases the loggers. Each
 * step is a delegate handed to Run, whose catch sends the exception to the diagnostics logging
 * helper and lets the next step go on. Services that do not implement IDisposable are passed over.
 * The diagnostics helper is not disposed here, so it can log failures up to the last step.
 */
using System;
using JalleRio.Windows.Common.Core.Interfaces;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// Ends the program in order once its main window has closed: stops the background work
    /// (cancellations, updates, the main shell, sign-in refresh, the store, connection checks),
    /// shuts the browser runtime down and closes the logs. Every step runs even when an earlier one fails; failures are logged.
    /// </summary>
    public abstract class ApplicationFinalizer : IApplicationFinalizer
    {
        private readonly ICefRuntime cefRuntime;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly IMainShellViewModel mainShellViewModel;
        private readonly IGlobalCancellationCoordinator globalCancellationCoordinator;
        private readonly IDiagnosticsLoggingHelper diagnosticsLoggingHelper;
        private readonly IAutoUpdateManager autoUpdaterManager;
        private readonly IUserAuthenticator userAuthenticator;
        private readonly ILorvinoStore lorvinoStore;
        private readonly IHsLoggerHandler hsLoggerHandler;
        private readonly ILoggingManager loggingManager;

        protected ApplicationFinalizer(ICefRuntime cefRuntime, IPreferencesDataStorage preferencesDataStorage,
            IHsLoggerHandler hsLoggerHandler, ILorvinoStore lorvinoStore, IConnectionHealthChecker connectionHealthChecker,
            IMainShellViewModel mainShellViewModel, IUserAuthenticator userAuthenticator, ILoggingManager loggingManager,
            IGlobalCancellationCoordinator globalCancellationCoordinator, IDiagnosticsLoggingHelper diagnosticsLoggingHelper,
            IAutoUpdateManager autoUpdaterManager, IUserLorvinoFirstLoadingStatus userLorvinoFirstLoadingStatus,
            IUnneededRemoteLorvinoRemover unneededRemoteLorvinoRemover)
        {
            this.cefRuntime = cefRuntime;
            this.connectionHealthChecker = connectionHealthChecker;
            this.mainShellViewModel = mainShellViewModel;
            this.globalCancellationCoordinator = globalCancellationCoordinator;
            this.diagnosticsLoggingHelper = diagnosticsLoggingHelper;
            this.autoUpdaterManager = autoUpdaterManager;
            this.userAuthenticator = userAuthenticator;
            this.lorvinoStore = lorvinoStore;
            this.hsLoggerHandler = hsLoggerHandler;
            this.loggingManager = loggingManager;
        }

        /// <summary>
        /// Virtual, so a program can add its own steps; an override that calls the base keeps this
        /// order.
        /// </summary>
        public virtual void OnApplicationExit()
        {
            Run(() => DisposeIfDisposable(globalCancellationCoordinator));
            Run(() => DisposeIfDisposable(autoUpdaterManager));
            Run(() => DisposeIfDisposable(mainShellViewModel));
            Run(() => DisposeIfDisposable(userAuthenticator));
            Run(() => DisposeIfDisposable(lorvinoStore));
            Run(() => DisposeIfDisposable(connectionHealthChecker));
            // The browser runtime gets an explicit Shutdown call rather than a dispose, made only
            // after the main shell and the store have been disposed.
            Run(cefRuntime.Shutdown);
            // The loggers go last, so the steps above can still log.
            Run(() => DisposeIfDisposable(hsLoggerHandler));
            Run(() => DisposeIfDisposable(loggingManager));
        }

        /// <summary>
        /// Catches every exception type a step throws. An exception thrown by LogException itself
        /// is not caught; it leaves OnApplicationExit and skips the steps after it.
        /// </summary>
        private void Run(Action step)
        {
            try
            {
                step();
            }
            catch (Exception e)
            {
                diagnosticsLoggingHelper.LogException(e);
            }
        }

        /// <summary>
        /// A null or non-disposable service causes no call and no error, so its step does nothing.
        /// </summary>
        private static void DisposeIfDisposable(object service)
        {
            (service as IDisposable)?.Dispose();
        }
    }
}
