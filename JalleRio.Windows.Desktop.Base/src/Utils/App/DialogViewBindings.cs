using System;
using System.Collections.Generic;
using Caliburn.Micro;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// The views of the dialog view models whose view is not found by name
    /// (<see cref="AppBootstrapper.InitializeDialogViewModelViewBindings"/>).
    /// </summary>
    public static class DialogViewBindings
    {
        private static IReadOnlyDictionary<Type, Type> bindings = new Dictionary<Type, Type>();

        public static void Set(IReadOnlyDictionary<Type, Type> dialogViewBindings)
        {
            bindings = dialogViewBindings ?? new Dictionary<Type, Type>();
        }

        /// <summary>
        /// The bound view type of the view model's type (or of its nearest bound base type), or null.
        /// </summary>
        public static Type GetViewType(Type viewModelType)
        {
            for (var type = viewModelType; type != null; type = type.BaseType)
            {
                if (bindings.TryGetValue(type, out var viewType))
                {
                    return viewType;
                }
            }

            return null;
        }

        /// <summary>
        /// Gives the view model a new instance of its bound view, so that showing the view model
        /// uses that view; nothing when it has no bound view.
        /// </summary>
        public static void AttachBoundView(object viewModel)
        {
            var viewType = viewModel == null ? null : GetViewType(viewModel.GetType());
            if (viewType != null && viewModel is IViewAware viewAware)
            {
                viewAware.AttachView(ViewLocator.GetOrCreateViewType(viewType), null);
            }
        }
    }
}
