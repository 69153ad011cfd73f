/*
 * Opens and focuses the pitch app's secondary windows on top of the shared view manager. Presenter
 * and PDF export windows are looked up by window id first, so an existing window is brought to the
 * front instead of a second one being created; otherwise a new window is shown through the window
 * manager. It also switches presenter screens, activates windows on the taskbar, focuses the
 * editor that shows the template chooser, and runs a color picker on the owning window's thread.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using Caliburn.Micro;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.ViewModels;
using JalleRio.Windows.Common.Models.Editing;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Utils;
using JalleRio.Windows.Desktop.Utils.App;
using JalleRio.Windows.Desktop.Utils.UI;

namespace Lorvino.Pitch.Utils.App
{
    public class PitchViewManager : ViewManager, IPitchViewManager
    {
        private readonly IPitchLorvinoWindowManager windowManager;
        private readonly IPitchViewModelFactory viewModelFactory;
        private readonly INativeFeatureHelper nativeFeatureHelper;

        public PitchViewManager(IPitchViewModelFactory viewModelFactory, IPitchLorvinoWindowManager windowManager,
            ITranslationManager translationManager, INativeFeatureHelper nativeFeatureHelper)
            : base(viewModelFactory, windowManager, translationManager)
        {
            this.windowManager = windowManager;
            this.nativeFeatureHelper = nativeFeatureHelper;
            this.viewModelFactory = viewModelFactory;
        }

        public void OpenPresenterView(IPresenterViewModel presenterViewModel)
        {
            var childWindow = windowManager.GetChildWindow(presenterViewModel.WindowId);
            if (childWindow != null)
            {
                BringWindowToFrontInUIThread(childWindow);
            }
            else
            {
                // Before a new presenter window opens, the editor window that owns the
                // presentation may be moved to a secondary screen; the null-conditional call skips
                // this when no editor window is found.
                windowManager.GetLorvinoWindow(presenterViewModel.EditorViewModel.LorvinoDescriptor.Lid)?.MoveToSecondaryScreenIfNeeded();

                var dictionary = new Dictionary<string, object>();
                var screen = ScreenHelper.GetPrimaryScreen();
                // Left and Top are set only when a primary screen is found, centring a 960 by 576
                // area; otherwise an empty settings dictionary is passed.
                if (screen != null)
                {
                    var point = ScreenHelper.GetCenterScreenPosition(screen, 960, 576);
                    dictionary["Left"] = point.X;
                    dictionary["Top"] = point.Y;
                }

                windowManager.ShowWindow(presenterViewModel, null, dictionary);
            }
        }

        public void SwitchPresenterViewScreens(IPresenterViewModel presenterViewModel)
        {
            var childWindow = windowManager.GetChildWindow(presenterViewModel.EditorViewModel.WindowId);
            var presenterWindow = windowManager.GetPresenterView(presenterViewModel);
            // The switch happens only when both the editor's window and the presenter window
            // exist; otherwise nothing changes.
            if (childWindow != null && presenterWindow != null)
            {
                presenterWindow.SwitchScreen(childWindow);
            }
        }

        public void OpenPdfExportWindow(LorvinoDescriptor lorvinoDescriptor)
        {
            // The window id comes from the descriptor's Lid, so each descriptor gets at most one
            // export window through this path.
            WindowId windowId = WindowId.CreatePdfExportWindowId(lorvinoDescriptor.Lid);
            var childWindow = windowManager.GetChildWindow(windowId);
            if (childWindow != null)
            {
                BringWindowToFrontInUIThread(childWindow);
            }
            else
            {
                var viewModel = viewModelFactory.CreatePdfExportViewModel(lorvinoDescriptor);
                windowManager.ShowWindow(viewModel);
            }
        }

        public void ActivateWindowOnTaskbar(IViewAware viewModel)
        {
            var view = viewModel.GetView() as Window;
            // View models whose view is not a WPF Window are skipped.
            if (view != null)
            {
                nativeFeatureHelper.ActivateWindowOnTaskbar(view);
            }
        }

        public void SwitchPresenterViewScreens(IPitchEditorViewModel editorViewModel)
        {
            // Resolves the presenter through the editor's view model and uses the overload that
            // takes it.
            SwitchPresenterViewScreens(editorViewModel.PresenterViewModel);
        }

        public void ActivateEditorWithTemplateChooser()
        {
            var editorWindow = windowManager.GetEditorWithTemplateChooser();
            if (editorWindow != null)
            {
                BringWindowToFrontInUIThread(editorWindow);
            }
        }

        public Color ShowColorPickerDialog(WindowId parentWindowId, Color initialColor)
        {
            var window = windowManager.GetWindowById(parentWindowId);

            // Called off the window's UI thread, the method runs itself again synchronously on
            // that window's dispatcher and returns the color from there; when the window is null,
            // the comparison is false and the dialog runs on the current thread.
            if (window?.CheckAccess() == false)
            {
                return (Color) window.Dispatcher.Invoke(new System.Func<WindowId, Color, Color>(ShowColorPickerDialog), parentWindowId, initialColor);
            }

            using (var colorDialog = new ColorDialog())
            {
                colorDialog.Color = initialColor;
                // FullOpen shows the custom color section already expanded.
                colorDialog.FullOpen = true;

                // When the dialog call returns false, initialColor comes back unchanged.
                return colorDialog.ShowDialog(window) ? colorDialog.Color : initialColor;
            }
        }
    }
}
