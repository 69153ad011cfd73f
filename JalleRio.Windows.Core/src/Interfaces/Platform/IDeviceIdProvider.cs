namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>The id of this computer (only injected by the first commit).</summary>
    public interface IDeviceIdProvider
    {
    }
}
