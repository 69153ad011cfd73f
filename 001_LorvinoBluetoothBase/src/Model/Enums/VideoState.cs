namespace Lorvino.Bluetooth.Base.Model.Enums
{
    public enum VideoState : byte
    {
        /// <summary>
        /// Stored as a single byte at offset 16 of the native struct.
        /// </summary>
        Play = 0,
        Pause = 1
    }
}
