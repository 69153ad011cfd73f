using System;
using System.Globalization;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Models;

namespace JalleRio.Windows.Common.Logging.Interfaces
{
    /// <summary>
    /// Adds the program's runtime information (platform, session, language, network, user) to the
    /// values it logs. It observes the UI culture to log the current language.
    /// </summary>
    public interface ILoggingManagerBase : IObserver<CultureInfo>
    {
        void Initialize(
            ILogger logger,
            LoggerPlatformInformation platformInformation,
            IConnectionHealthChecker connectionHealthChecker,
            IPreferencesDataStorage preferencesDataStorage);
    }
}
