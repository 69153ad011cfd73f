/*
 * Byte-sized command kinds, stored at offset 0 of the native struct.
 */
namespace Lorvino.Bluetooth.Base.Model.Enums
{
    public enum NavigationCommandType : byte
    {
        GoToPath = 1,
        MoveCamera = 2,
        FlyToOverview = 3,
        FlyToObject = 4,
        GoToVideo = 5
    };
}
