/*
 * Wraps an editor view model for a presenter window and derives that window's identifier from the
 * Lid of the editor's descriptor.
 */
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.ViewModels;

namespace Lorvino.Pitch.ViewModels
{
    public class PresenterViewModel : ScreenBase, IPresenterViewModel
    {
        public PresenterViewModel(IPitchEditorViewModel editorViewModel)
        {
            EditorViewModel = editorViewModel;
        }

        /// <summary>
        /// A null editor short-circuits the whole chain and passes null; a non-null editor with a
        /// null descriptor still throws.
        /// </summary>
        public WindowId WindowId => WindowId.CreatePresenterViewWindowId(EditorViewModel?.LorvinoDescriptor.Lid);

        public IPitchEditorViewModel EditorViewModel { get; }
    }
}
