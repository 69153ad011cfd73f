/*
 * Clicker errors numbered from 1; zero matches no member.
 */
namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public enum MobileClickerError
    {
        BluetoothDisabled = 1,
        UnknownError,
    }
}
