using JalleRio.Windows.Core.Interfaces.Lorvino;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Injected into the card view models by the first commit, which calls nothing on it.
    /// </summary>
    public class LorvinoThumbnailLoader : ILorvinoThumbnailLoader
    {
    }
}
