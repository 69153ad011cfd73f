/*
 * String keys for the desktop fields in editor log entries. Because they are const, their values
 * are copied into compiled callers, so changing one requires rebuilding those callers.
 */
namespace Lorvino.Pitch.Models
{
    public class PitchEditorLogFieldKeys
    {
        public const string OsVersion = "desktop_os";
        public const string SessionId = "desktop_session_id";
        public const string AppVersion = "desktop_version";
        public const string AppLanguage = "desktop_locale";
        public const string NetworkStatus = "desktop_network_status";
        public const string DeviceId = "desktop_device_id";
        public const string LorvinoOid = "lorvino_oid";
        public const string DesktopId = "desktop_lorvino_id";
    }
}
