// Stand-in for the WPF platform part of Caliburn.Micro (not served here): shows a view model in a window: locates the view, wraps it in a window if needed, binds and conducts it.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public class WindowManager : IWindowManager
    {
        public virtual bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            return CreateWindow(rootModel, true, context, settings).ShowDialog();
        }

        public virtual void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            CreateWindow(rootModel, false, context, settings).Show();
        }

        /// <summary>
        /// The window gets the model's DisplayName as title unless it has one, and the settings as
        /// property values.
        /// </summary>
        protected virtual Window CreateWindow(object rootModel, bool isDialog, object context, IDictionary<string, object> settings)
        {
            var view = EnsureWindow(rootModel, ViewLocator.LocateForModel(rootModel, context), isDialog);
            ViewModelBinder.Bind(rootModel, view, context);
            if (string.IsNullOrEmpty(view.Title) && rootModel is IHaveDisplayName && BindingOperations.GetBindingBase(view, Window.TitleProperty) == null)
            {
                view.SetBinding(Window.TitleProperty, new Binding("DisplayName") { Mode = BindingMode.TwoWay });
            }
            if (settings != null)
            {
                foreach (var setting in settings)
                {
                    view.GetType().GetProperty(setting.Key)?.SetValue(view, setting.Value, null);
                }
            }
            var conductor = new WindowConductor(rootModel, view);
            _ = conductor.InitialiseAsync();
            return view;
        }

        /// <summary>
        /// A view that is no window is put in a new (generated) window, owned by the active one
        /// when there is one.
        /// </summary>
        protected virtual Window EnsureWindow(object model, object view, bool isDialog)
        {
            if (view is Window window)
            {
                var windowOwner = InferOwnerOf(window);
                if (windowOwner != null && isDialog) window.Owner = windowOwner;
                return window;
            }

            window = new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight };
            View.SetIsGenerated(window, true);
            var owner = InferOwnerOf(window);
            if (owner != null)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.Owner = owner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            return window;
        }

        /// <summary>
        /// The active window of the application, else its shown main window; never the window
        /// itself.
        /// </summary>
        protected virtual Window InferOwnerOf(Window window)
        {
            var application = Application.Current;
            if (application == null) return null;
            var active = application.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
            active = active ?? (application.MainWindow != null && PresentationSource.FromVisual(application.MainWindow) != null ? application.MainWindow : null);
            return active == window ? null : active;
        }
    }
}
