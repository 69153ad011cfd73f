/*
 * Adds a synchronous SaveBeforeReload step to the editor closing handler.
 */
using JalleRio.Windows.Core.Interfaces;

namespace Lorvino.Pitch.Interfaces.Lorvino
{
    public interface IPitchEditorClosingHandler : IEditorClosingHandler
    {
        void SaveBeforeReload();
    }
}
