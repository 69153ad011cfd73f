using System.Linq;
using System.Windows;
using Caliburn.Micro;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Interfaces;
using Microsoft.Win32;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Window-level actions on the program's views; the windows themselves are the window
    /// manager's.
    /// </summary>
    public abstract class ViewManager : IViewManager
    {
        private readonly ILorvinoWindowManager windowManager;

        protected ViewManager(IViewModelFactory viewModelFactory, ILorvinoWindowManager windowManager,
            ITranslationManager translationManager)
        {
            this.windowManager = windowManager;
            ViewModelFactory = viewModelFactory;
        }

        protected IViewModelFactory ViewModelFactory { get; }

        /// <summary>
        /// Brings the editor window back from the taskbar and in front; nothing when it is not open.
        /// </summary>
        public virtual void RestoreLorvinoEditorWindow(WindowId windowId)
        {
            var childWindow = windowManager.GetChildWindow(windowId);
            if (childWindow == null)
            {
                return;
            }

            Execute.OnUIThread(() =>
            {
                if (childWindow.Window.WindowState == WindowState.Minimized)
                {
                    childWindow.Window.WindowState = WindowState.Normal;
                }

                childWindow.BringToFront();
            });
        }

        public virtual IEditorViewModel GetOpenedEditor(Lid lid)
        {
            return windowManager.GetLorvinoWindow(lid)?.EditorViewModel;
        }

        /// <summary>
        /// Creates the editor view model for the presentation and shows it in a new editor window.
        /// </summary>
        public virtual IEditorViewModel OpenLorvinoEditor(LorvinoDescriptor lorvinoDescriptor, LorvinoOpeningMode openingMode)
        {
            var editorViewModel = ViewModelFactory.Create<IEditorViewModel>();
            editorViewModel.LorvinoDescriptor = lorvinoDescriptor;
            editorViewModel.OpeningMode = openingMode;
            Execute.OnUIThread(() => windowManager.ShowWindow(editorViewModel));
            return editorViewModel;
        }

        public virtual void CloseAllNonMainWindows()
        {
            Execute.OnUIThread(() =>
            {
                foreach (var windowId in windowManager.OpenedWindowIds.ToList())
                {
                    windowManager.GetChildWindow(windowId)?.Window.Close();
                }
            });
        }

        /// <summary>
        /// Asks where to save a file, over the given window. Null when the user cancels.
        /// </summary>
        /// <param name="fileExtensionFilter">A file dialog filter, e.g. "PDF (*.pdf)|*.pdf".</param>
        public virtual string PromptUserFileSaveSelection(WindowId parentWindowId, string fileExtensionFilter, string defaultFileName)
        {
            string selectedPath = null;
            Execute.OnUIThread(() =>
            {
                var dialog = new SaveFileDialog
                {
                    Filter = fileExtensionFilter,
                    FileName = defaultFileName,
                    AddExtension = true,
                    OverwritePrompt = true
                };

                var owner = windowManager.GetWindowById(parentWindowId);
                var accepted = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
                if (accepted == true)
                {
                    selectedPath = dialog.FileName;
                }
            });
            return selectedPath;
        }

        protected void BringWindowToFrontInUIThread(IChildWindow window)
        {
            Execute.OnUIThread(window.BringToFront);
        }
    }
}
