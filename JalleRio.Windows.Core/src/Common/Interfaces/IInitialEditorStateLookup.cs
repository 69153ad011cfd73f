using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Common.Interfaces
{
    public interface IInitialEditorStateLookup
    {
        /// <summary>
        /// The state an editor window opened with these arguments starts in.
        /// </summary>
        Task<EditorDisplayState> GetInitialEditorStateAsync(OpenLorvinoArgs args);
    }
}
