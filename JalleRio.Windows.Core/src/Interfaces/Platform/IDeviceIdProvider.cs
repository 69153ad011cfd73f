namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// The id of this computer.
    /// </summary>
    public interface IDeviceIdProvider
    {
        /// <summary>
        /// Stays the same across runs of the program on this computer.
        /// </summary>
        string DeviceId { get; }
    }
}
