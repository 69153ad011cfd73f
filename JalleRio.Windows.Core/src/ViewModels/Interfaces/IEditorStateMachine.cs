using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// Drives an editor through its display states while a presentation opens. The opener is its
    /// only user; its members belong to the editor state machine (Utils.Lorvino).
    /// </summary>
    public interface IEditorStateMachine
    {
        /// <summary>
        /// Opens the presentation's editor (or brings its open one forward) and runs it to the
        /// display state it settles in.
        /// </summary>
        Task OpenLorvinoAsync(LorvinoDescriptor lorvinoDescriptor, LorvinoOpeningMode openingMode);
    }
}
