/*
 * Creates a new presentation and logs its selection from a menu.
 */
using System.Threading.Tasks;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    public interface INewLorvinoCreator
    {
        Task CreateNewLorvinoAsync();

        void LogSelectedFromMenu();
    }
}
