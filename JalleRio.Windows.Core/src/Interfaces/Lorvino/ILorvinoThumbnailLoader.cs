namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Loads the thumbnails of presentation cards (only injected by the first commit).
    /// </summary>
    public interface ILorvinoThumbnailLoader
    {
    }
}
