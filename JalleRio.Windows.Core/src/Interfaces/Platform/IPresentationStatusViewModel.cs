namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// The status of a presentation shown on its card (only registered by the first commit).
    /// </summary>
    public interface IPresentationStatusViewModel
    {
    }
}
