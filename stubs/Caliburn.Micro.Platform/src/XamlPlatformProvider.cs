// Stand-in for the WPF platform part of Caliburn.Micro (not served here): runs Caliburn.Micro.Core's UI work on the WPF dispatcher and closes views.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    public class XamlPlatformProvider : IPlatformProvider
    {
        private readonly Dispatcher dispatcher;

        /// <summary>
        /// Uses the dispatcher of the thread that creates it (the UI thread, from the
        /// bootstrapper).
        /// </summary>
        public XamlPlatformProvider()
        {
            dispatcher = Dispatcher.CurrentDispatcher;
        }

        public virtual bool InDesignMode => View.InDesignMode;

        public virtual bool PropertyChangeNotificationsOnUIThread => true;

        public virtual void BeginOnUIThread(Action action) => dispatcher.BeginInvoke(action);

        public virtual Task OnUIThreadAsync(Func<Task> action)
        {
            return dispatcher.CheckAccess() ? action() : dispatcher.InvokeAsync(action).Task.Unwrap();
        }

        public virtual void OnUIThread(Action action)
        {
            if (dispatcher.CheckAccess()) action();
            else dispatcher.Invoke(action);
        }

        public virtual object GetFirstNonGeneratedView(object view) => View.GetFirstNonGeneratedView(view);

        public virtual void ExecuteOnFirstLoad(object view, Action<object> handler)
        {
            if (view is FrameworkElement element) View.ExecuteOnLoad(element, handler);
        }

        public virtual void ExecuteOnLayoutUpdated(object view, Action<object> handler)
        {
            if (view is FrameworkElement element) View.ExecuteOnLayoutUpdated(element, handler);
        }

        /// <summary>
        /// A child of a conductor is closed by its conductor; otherwise the first view with a Close() (a window: by DialogResult when
        /// one is given) or an IsOpen property (a popup) is closed.
        /// </summary>
        public virtual Func<CancellationToken, Task> GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult)
        {
            if ((viewModel as IChild)?.Parent is IConductor conductor)
            {
                return ct => conductor.DeactivateItemAsync(viewModel, true, ct);
            }
            foreach (var view in views)
            {
                var viewType = view.GetType();
                var closeMethod = viewType.GetMethod("Close", Type.EmptyTypes);
                if (closeMethod != null)
                {
                    return ct =>
                    {
                        var resultProperty = dialogResult == null ? null : viewType.GetProperty("DialogResult");
                        if (resultProperty != null) resultProperty.SetValue(view, dialogResult, null);
                        else closeMethod.Invoke(view, null);
                        return Task.FromResult(true);
                    };
                }
                var isOpenProperty = viewType.GetProperty("IsOpen");
                if (isOpenProperty != null)
                {
                    return ct =>
                    {
                        isOpenProperty.SetValue(view, false, null);
                        return Task.FromResult(true);
                    };
                }
            }
            return ct => Task.FromResult(true);
        }
    }
}
