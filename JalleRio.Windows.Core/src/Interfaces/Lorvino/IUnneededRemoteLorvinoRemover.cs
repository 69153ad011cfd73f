using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Collects online presentations that are no longer needed, to be removed later.
    /// </summary>
    public interface IUnneededRemoteLorvinoRemover
    {
        void AddUnneededRemoteLorvino(Oid oid);
    }
}
