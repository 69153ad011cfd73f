using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models;
using JalleRio.Windows.Common.Utils;

namespace JalleRio.Windows.Common.Logging
{
    /// <summary>
    /// Base of a logging manager: gives the runtime information to add to every logged record,
    /// under the keys its derived class maps them to.
    /// </summary>
    public abstract class LoggingManagerBase : ILoggingManagerBase
    {
        protected ILogger logger;

        private LoggerPlatformInformation platformInformation;
        private IConnectionHealthChecker connectionHealthChecker;
        private IPreferencesDataStorage preferencesDataStorage;
        private string appLanguage = CultureInfo.CurrentUICulture.Name;

        protected ISerializationHelper SerializationHelper { get; } = new SerializationHelper();

        public void Initialize(
            ILogger logger,
            LoggerPlatformInformation platformInformation,
            IConnectionHealthChecker connectionHealthChecker,
            IPreferencesDataStorage preferencesDataStorage)
        {
            this.logger = logger;
            this.platformInformation = platformInformation;
            this.connectionHealthChecker = connectionHealthChecker;
            this.preferencesDataStorage = preferencesDataStorage;
        }

        /// <summary>
        /// Maps a runtime field key (os_version, session_id, app_version, app_language, device_id,
        /// network_status, user_id) to the key it is logged under; a key not in the map is logged as
        /// it is.
        /// </summary>
        public abstract Dictionary<string, string> CreateRuntimeInfoFieldKeyMap();

        /// <summary>
        /// The runtime fields as they are now: the network status and the user are read at each call.
        /// </summary>
        protected IDictionary<string, object> CreateRuntimeInfo()
        {
            var runtimeInfo = new Dictionary<string, object>
            {
                ["os_version"] = platformInformation.OsVersion,
                ["session_id"] = platformInformation.SessionId,
                ["app_version"] = platformInformation.AppVersion,
                ["app_language"] = appLanguage,
                ["device_id"] = platformInformation.DeviceId,
                ["network_status"] = connectionHealthChecker.IsOnline ? "online" : "offline",
                ["user_id"] = preferencesDataStorage.UserAccount?.UserId?.Value
            };

            var keyMap = CreateRuntimeInfoFieldKeyMap();
            return runtimeInfo.ToDictionary(
                field => keyMap.TryGetValue(field.Key, out var mappedKey) ? mappedKey : field.Key,
                field => field.Value);
        }

        public void OnNext(CultureInfo culture)
        {
            appLanguage = culture.Name;
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }
    }
}
