namespace JalleRio.Windows.Common.Logging.Models
{
    /// <summary>
    /// What the log tells about the machine and the running program; it does not change while the
    /// program runs.
    /// </summary>
    public class LoggerPlatformInformation
    {
        public LoggerPlatformInformation(string osVersion, string appVersion, string deviceId, string sessionId)
        {
            OsVersion = osVersion;
            AppVersion = appVersion;
            DeviceId = deviceId;
            SessionId = sessionId;
        }

        public string OsVersion { get; }

        public string AppVersion { get; }

        public string DeviceId { get; }

        public string SessionId { get; }
    }
}
