using JalleRio.Windows.Core.Interfaces.Platform;

namespace Lorvino.Pitch.Interfaces
{
    /// <summary>
    /// Template paths under the per-user cache (downloaded templates) instead of the install folder.
    /// </summary>
    public interface IPitchCachedResourceLocator : IPitchResourceLocator, ICachedResourceLocator
    {
    }
}
