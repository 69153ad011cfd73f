/*
 * Clicker connection states numbered 1 to 4; zero matches none.
 */
namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public enum MobileClickerStatusMessage
    {
        Connected = 1,
        Connecting,
        Disconnected,
        Error,
    }
}
