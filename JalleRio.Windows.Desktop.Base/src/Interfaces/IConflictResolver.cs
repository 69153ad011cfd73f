using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Desktop.Interfaces
{
    /// <summary>
    /// Resolves a conflict between the local and the server copy of a presentation.
    /// </summary>
    public interface IConflictResolver
    {
        Task ResolveConflictInMainWindowAsync(LorvinoDescriptor lorvinoDescriptor);
    }
}
