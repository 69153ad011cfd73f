/*
 * States a session reports through StateChanged; values start at 1, so a default zero matches no
 * member.
 */
namespace Lorvino.Bluetooth.Base.Model.Enums
{
    public enum BluetoothSessionState
    {
        Connecting = 1,
        Connected = 2,
        Disconnected = 3,
        Disabled = 4,
        FailedToConnect = 5,
        ConnectionLost = 6,
        BrokenConnection = 7,
        TimedOut = 8,
        BluetoothDisabled = 9,
        NotSupported = 10
    }
}
