/*
 * Deletes the presentation behind a card view model, asynchronously.
 */
using System.Threading.Tasks;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    public interface ILorvinoRemover
    {
        Task DeleteLorvinoAsync(ILorvinoCardViewModel lorvinoCardViewModel);
    }
}
