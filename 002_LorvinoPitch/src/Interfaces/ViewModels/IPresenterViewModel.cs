/*
 * A Caliburn child screen for the presenter view, tied to an editor view model.
 */
using Caliburn.Micro;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Pitch.Interfaces.ViewModels
{
    public interface IPresenterViewModel : IChildViewModel, IScreen
    {
        IPitchEditorViewModel EditorViewModel { get; }
    }
}
