/*
 * Window management for the pitch app: the presenter view, the PDF export window, taskbar
 * activation, the editor opened with its template chooser, and a color picker.
 */
using Lorvino.Pitch.Interfaces.ViewModels;
using JalleRio.Windows.Core.Interfaces.Platform;
using System.Drawing;
using Caliburn.Micro;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Models.Lorvino;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchViewManager : IViewManager
    {
        void OpenPresenterView(IPresenterViewModel presenterViewModel);

        void SwitchPresenterViewScreens(IPitchEditorViewModel editorViewModel);

        void OpenPdfExportWindow(LorvinoDescriptor lorvinoDescriptor);

        void ActivateWindowOnTaskbar(IViewAware viewModel);

        void ActivateEditorWithTemplateChooser();

        /// <summary>
        /// Returns a System.Drawing color from a picker opened over the given parent window,
        /// starting from initialColor.
        /// </summary>
        Color ShowColorPickerDialog(WindowId parentWindowId, Color initialColor);
    }
}
