/*
 * Window manager that additionally returns a presenter window for a presenter view model and an
 * editor window opened with the template chooser.
 */
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Desktop.Interfaces;
using Lorvino.Pitch.Interfaces.ViewModels;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchLorvinoWindowManager : JalleRio.Windows.Desktop.Interfaces.ILorvinoWindowManager
    {
        IPresenterWindow GetPresenterView(IPresenterViewModel presenterViewModel);

        ILorvinoWindow GetEditorWithTemplateChooser();
    }
}
