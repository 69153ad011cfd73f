using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Windows;
using Caliburn.Micro;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Interfaces;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// Creates the program's windows and keeps track of its child windows (editor, presenter
    /// view, PDF export ...) by their <see cref="WindowId"/>, reporting when one opens or closes.
    /// </summary>
    public abstract class LorvinoWindowManager : WindowManager, ILorvinoWindowManager
    {
        private static readonly LorvinoOpeningMode[] FullScreenOpeningModes =
        {
            LorvinoOpeningMode.Present,
            LorvinoOpeningMode.PresentAndLorvinoEntranceAnimAllowed,
            LorvinoOpeningMode.Presentation,
            LorvinoOpeningMode.Live
        };

        private readonly List<IChildWindow> openedWindows = new List<IChildWindow>();
        private readonly Subject<WindowId> childWindowOpened = new Subject<WindowId>();
        private readonly Subject<WindowId> childWindowClosed = new Subject<WindowId>();

        public Window MainWindow => Application.Current?.MainWindow;

        public IEnumerable<WindowId> OpenedWindowIds => openedWindows.Select(window => window.Id).ToList();

        public IObservable<WindowId> ChildWindowOpened => childWindowOpened;

        public IObservable<WindowId> ChildWindowClosed => childWindowClosed;

        public bool IsAnyChildWindowOpened => openedWindows.Count > 0;

        public IChildWindow GetChildWindow(WindowId windowId)
        {
            return openedWindows.FirstOrDefault(window => Equals(window.Id, windowId));
        }

        public ILorvinoWindow GetLorvinoWindow(Lid lid)
        {
            return GetChildWindow(WindowId.CreateLorvinoWindowId(lid)) as ILorvinoWindow;
        }

        public Window GetWindowById(WindowId windowId)
        {
            return Equals(windowId, WindowId.MainWindow) ? MainWindow : GetChildWindow(windowId)?.Window;
        }

        public void BringMainWindowToFront()
        {
            var window = MainWindow;
            if (window == null)
            {
                return;
            }

            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }

            window.Show();
            window.Activate();
        }

        /// <summary>
        /// Switches the editor window to full screen when the presentation was opened to be
        /// presented.
        /// </summary>
        public virtual void ShowLorvinoWindowInFullScreenIfNeeded(IEditorViewModel editorViewModel, ILorvinoWindow lorvinoWindow)
        {
            if (FullScreenOpeningModes.Contains(editorViewModel.OpeningMode))
            {
                lorvinoWindow.ShowInFullScreen();
            }
        }

        /// <summary>
        /// The open child windows, in opening order.
        /// </summary>
        protected IEnumerable<IChildWindow> OpenedWindows => openedWindows.ToList();

        /// <summary>
        /// The program's editor window for an editor view model, or null when the model gets a
        /// plain window.
        /// </summary>
        protected abstract ILorvinoWindow CreateWindowForLorvino(object model, object view);

        protected override Window EnsureWindow(object model, object view, bool isDialog)
        {
            if (!isDialog && model is IEditorViewModel editorViewModel)
            {
                var lorvinoWindow = CreateWindowForLorvino(model, view);
                if (lorvinoWindow != null)
                {
                    lorvinoWindow.Window.Loaded += (sender, args) =>
                        ShowLorvinoWindowInFullScreenIfNeeded(editorViewModel, lorvinoWindow);
                    return lorvinoWindow.Window;
                }
            }

            return base.EnsureWindow(model, view, isDialog);
        }

        protected override Window CreateWindow(object rootModel, bool isDialog, object context, IDictionary<string, object> settings)
        {
            var window = base.CreateWindow(rootModel, isDialog, context, settings);
            if (window is IChildWindow childWindow)
            {
                Track(childWindow);
            }

            return window;
        }

        private void Track(IChildWindow childWindow)
        {
            openedWindows.Add(childWindow);
            childWindow.Closed += OnChildWindowClosed;
            childWindowOpened.OnNext(childWindow.Id);

            void OnChildWindowClosed(object sender, EventArgs e)
            {
                childWindow.Closed -= OnChildWindowClosed;
                openedWindows.Remove(childWindow);
                childWindowClosed.OnNext(childWindow.Id);
            }
        }
    }
}
