// Stand-in for the WPF platform part of Caliburn.Micro (not served here): binds a view model to its view: DataContext, the view-aware hook and the naming conventions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public static class ViewModelBinder
    {
        public static readonly DependencyProperty ConventionsAppliedProperty =
            DependencyProperty.RegisterAttached("ConventionsApplied", typeof(bool), typeof(ViewModelBinder), new PropertyMetadata(false));

        /// <summary>
        /// Makes the view model the view's DataContext and attaches the view to it; then, once per view, elements named like a
        /// method call it on their convention event (enabled by a "Can"+name property) and the other named elements are bound to
        /// the property they are named after ("A_B" for A.B).
        /// </summary>
        public static void Bind(object viewModel, DependencyObject view, object context)
        {
            if (viewModel == null || view == null) return;
            if (view is FrameworkElement frameworkElement) frameworkElement.DataContext = viewModel;
            (viewModel as IViewAware)?.AttachView(view, context);
            if ((bool) view.GetValue(ConventionsAppliedProperty)) return;

            if (View.GetFirstNonGeneratedView(view) is FrameworkElement element)
            {
                var viewModelType = viewModel.GetType();
                var unmatched = BindActions(GetNamedElements(element), viewModelType, element);
                BindProperties(unmatched, viewModelType);
            }
            view.SetValue(ConventionsAppliedProperty, true);
        }

        public static PropertyInfo GetPropertyCaseInsensitive(Type type, string propertyName)
        {
            var types = new List<Type> { type };
            if (type.IsInterface) types.AddRange(type.GetInterfaces());
            return types.SelectMany(t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                .FirstOrDefault(p => string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The named elements of the view's scope; a nested UserControl is a scope of its own and
        /// is not entered.
        /// </summary>
        public static List<FrameworkElement> GetNamedElements(FrameworkElement root)
        {
            var found = new List<FrameworkElement>();
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                if (current is FrameworkElement element && !string.IsNullOrEmpty(element.Name)) found.Add(element);
                if (current is UserControl && current != root) continue;
                foreach (var child in LogicalTreeHelper.GetChildren(current).OfType<DependencyObject>())
                {
                    queue.Enqueue(child);
                }
            }
            return found;
        }

        private static List<FrameworkElement> BindActions(List<FrameworkElement> namedElements, Type viewModelType, FrameworkElement view)
        {
            var unmatched = namedElements.ToList();
            var methods = viewModelType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => !m.IsSpecialName && m.DeclaringType != typeof(object));
            foreach (var method in methods)
            {
                var element = unmatched.FirstOrDefault(e => string.Equals(e.Name, method.Name, StringComparison.OrdinalIgnoreCase));
                var convention = element == null ? null : ConventionManager.GetElementConvention(element.GetType());
                if (convention == null || !ConventionAction.Attach(element, view, method.Name, convention.EventName)) continue;
                unmatched.Remove(element);

                var guard = GetPropertyCaseInsensitive(viewModelType, "Can" + method.Name);
                if (guard != null && BindingOperations.GetBindingBase(element, UIElement.IsEnabledProperty) == null)
                {
                    BindingOperations.SetBinding(element, UIElement.IsEnabledProperty, new Binding(guard.Name) { Mode = BindingMode.OneWay });
                }
            }
            return unmatched;
        }

        private static void BindProperties(IEnumerable<FrameworkElement> elements, Type viewModelType)
        {
            foreach (var element in elements)
            {
                var parts = element.Name.Trim('_').Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
                var ownerType = viewModelType;
                var property = GetPropertyCaseInsensitive(ownerType, parts[0]);
                var path = property?.Name;
                for (var i = 1; i < parts.Length && property != null; i++)
                {
                    ownerType = property.PropertyType;
                    property = GetPropertyCaseInsensitive(ownerType, parts[i]);
                    path += "." + property?.Name;
                }
                var convention = ConventionManager.GetElementConvention(element.GetType());
                if (property == null || convention == null) continue;
                convention.ApplyBinding(ownerType, path, property, element, convention);
            }
        }
    }
}
