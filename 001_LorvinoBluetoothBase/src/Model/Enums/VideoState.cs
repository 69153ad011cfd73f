/*
 * Byte-sized play or pause state carried by video navigation commands.
 */
namespace Lorvino.Bluetooth.Base.Model.Enums
{
    public enum VideoState : byte
    {
        Play = 0,
        Pause = 1
    }
}
