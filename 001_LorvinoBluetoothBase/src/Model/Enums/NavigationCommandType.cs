namespace Lorvino.Bluetooth.Base.Model.Enums
{
    public enum NavigationCommandType : byte
    {
        /// <summary>
        /// These byte values are the tag at offset 0 of the native struct, so changing them breaks
        /// compatibility on the wire. Zero is left unused.
        /// </summary>
        GoToPath = 1,
        MoveCamera = 2,
        FlyToOverview = 3,
        FlyToObject = 4,
        GoToVideo = 5
    };
}
