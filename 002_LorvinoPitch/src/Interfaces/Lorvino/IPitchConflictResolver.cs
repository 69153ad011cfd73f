/*
 * Extends conflict resolution with variants bound to an editor view model, each returning the
 * chosen PitchConflictResolutionStrategy asynchronously.
 */
using Lorvino.Pitch.Models;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Interfaces;
using System.Threading.Tasks;

namespace Lorvino.Pitch.Interfaces.Lorvino
{
    public interface IPitchConflictResolver : IConflictResolver
    {
        Task<PitchConflictResolutionStrategy> ResolveConflictInEditorAsync(LorvinoDescriptor lorvinoDescriptor, IPitchEditorViewModel editorViewModel);

        /// <summary>
        /// Takes the XML and coedit session state to save directly, the same values the conflict
        /// dialog's Initialize receives.
        /// </summary>
        Task<PitchConflictResolutionStrategy> ForceResolveConflictInEditorWithoutSyncAsync(
            LorvinoDescriptor lorvinoDescriptor,
            string lorvinoXmlToSave,
            PitchLorvinoCoeditSessionState coeditSessionStateToSave,
            IPitchEditorViewModel editorViewModel);
    }
}
