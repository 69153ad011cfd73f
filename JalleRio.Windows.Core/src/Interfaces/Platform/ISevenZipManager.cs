namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Packs archives (only injected by the first commit).
    /// </summary>
    public interface ISevenZipManager
    {
    }
}
