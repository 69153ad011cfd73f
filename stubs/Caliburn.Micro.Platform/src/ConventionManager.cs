// Stand-in for the WPF platform part of Caliburn.Micro (not served here): the conventions that bind named elements to view model properties.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    /// <summary>
    /// Keeps one binding convention per element type and binds named view elements to view model
    /// properties through it; a lookup walks up base types to the nearest type that has a
    /// convention.
    /// </summary>
    public static class ConventionManager
    {
        private static readonly Dictionary<Type, ElementConvention> ElementConventions = new Dictionary<Type, ElementConvention>();

        /// <summary>
        /// Shows each item through the view located for it.
        /// </summary>
        public static DataTemplate DefaultItemTemplate { get; } = CreateDefaultItemTemplate();

        public static IValueConverter BooleanToVisibilityConverter { get; } = new BooleanToVisibilityConverter();

        /// <summary>
        /// Fewer element types are registered than in Caliburn.Micro, which also has conventions
        /// for types such as PasswordBox and TabControl; here those fall back to a base type's
        /// convention.
        /// </summary>
        static ConventionManager()
        {
            AddElementConvention<FrameworkElement>(UIElement.VisibilityProperty, "DataContext", "Loaded");
            AddElementConvention<UserControl>(UIElement.VisibilityProperty, "DataContext", "Loaded");
            AddElementConvention<Image>(Image.SourceProperty, "Source", "Loaded");
            AddElementConvention<ToggleButton>(ToggleButton.IsCheckedProperty, "IsChecked", "Click");
            AddElementConvention<ButtonBase>(ContentControl.ContentProperty, "DataContext", "Click");
            AddElementConvention<TextBox>(TextBox.TextProperty, "Text", "TextChanged");
            AddElementConvention<TextBlock>(TextBlock.TextProperty, "Text", "DataContextChanged");
            AddElementConvention<RangeBase>(RangeBase.ValueProperty, "Value", "ValueChanged");
            AddElementConvention<ItemsControl>(ItemsControl.ItemsSourceProperty, "DataContext", "Loaded").ApplyBinding =
                (viewModelType, path, property, element, convention) =>
                {
                    // ItemsSource is skipped only when it already carries a binding;
                    // Caliburn.Micro also skips it when it already holds a value, and this stub
                    // does not check for that.
                    if (!SetBinding(path, property, element, ItemsControl.ItemsSourceProperty)) return false;
                    ApplyItemTemplate((ItemsControl) element, property);
                    return true;
                };
            AddElementConvention<Selector>(ItemsControl.ItemsSourceProperty, "SelectedItem", "SelectionChanged").ApplyBinding =
                (viewModelType, path, property, element, convention) =>
                {
                    if (!SetBinding(path, property, element, ItemsControl.ItemsSourceProperty)) return false;
                    ConfigureSelectedItem((Selector) element, path, viewModelType);
                    ApplyItemTemplate((ItemsControl) element, property);
                    return true;
                };
            AddElementConvention<ContentControl>(ContentControl.ContentProperty, "DataContext", "Loaded").GetBindableProperty =
                element =>
                {
                    var contentControl = (ContentControl) element;
                    // Caliburn.Micro lets ConventionManager.OverwriteContent override this null so
                    // that existing element content can be replaced; this stub has no such switch.
                    if (contentControl.Content is DependencyObject) return null;
                    return contentControl.ContentTemplate == null && contentControl.ContentTemplateSelector == null
                        ? View.ModelProperty
                        : ContentControl.ContentProperty;
                };
        }

        public static ElementConvention AddElementConvention<T>(DependencyProperty bindableProperty, string parameterProperty, string eventName)
        {
            var convention = new ElementConvention
            {
                GetBindableProperty = _ => bindableProperty,
                ParameterProperty = parameterProperty,
                EventName = eventName
            };
            convention.ApplyBinding = (viewModelType, path, property, element, c) => SetBinding(path, property, element, c.GetBindableProperty(element));
            ElementConventions[typeof(T)] = convention;
            return convention;
        }

        /// <summary>
        /// The convention of the type or of its nearest base type that has one.
        /// </summary>
        public static ElementConvention GetElementConvention(Type elementType)
        {
            for (var type = elementType; type != null; type = type.BaseType)
            {
                if (ElementConventions.TryGetValue(type, out var convention)) return convention;
            }
            return null;
        }

        /// <summary>
        /// Binds bindableProperty to path unless it is bound already: two-way when the view model property has a public setter,
        /// bool to Visibility converted, a TextBox's text on every change. A string or value-type property goes to a ContentControl's
        /// Content rather than to View.Model.
        /// </summary>
        public static bool SetBinding(string path, PropertyInfo property, FrameworkElement element, DependencyProperty bindableProperty)
        {
            if (bindableProperty == View.ModelProperty && (property.PropertyType == typeof(string) || property.PropertyType.IsValueType))
            {
                bindableProperty = ContentControl.ContentProperty;
            }
            if (bindableProperty == null || BindingOperations.GetBindingBase(element, bindableProperty) != null) return false;

            var setter = property.GetSetMethod();
            // No validation flags are set here, whereas Caliburn.Micro turns on
            // ValidatesOnDataErrors or ValidatesOnNotifyDataErrors when the view model implements
            // IDataErrorInfo or INotifyDataErrorInfo.
            var binding = new Binding(path) { Mode = property.CanWrite && setter != null ? BindingMode.TwoWay : BindingMode.OneWay };
            if (bindableProperty == UIElement.VisibilityProperty && typeof(bool).IsAssignableFrom(property.PropertyType))
            {
                binding.Converter = BooleanToVisibilityConverter;
            }
            if (bindableProperty == TextBox.TextProperty)
            {
                binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            }
            BindingOperations.SetBinding(element, bindableProperty, binding);
            return true;
        }

        /// <summary>
        /// Items get <see cref="DefaultItemTemplate"/> unless a template or display path is set or
        /// they are strings or values.
        /// </summary>
        public static void ApplyItemTemplate(ItemsControl itemsControl, PropertyInfo property)
        {
            if (!string.IsNullOrEmpty(itemsControl.DisplayMemberPath) || itemsControl.ItemTemplate != null || itemsControl.ItemTemplateSelector != null
                || BindingOperations.GetBindingBase(itemsControl, ItemsControl.ItemTemplateProperty) != null)
            {
                return;
            }
            var itemType = property.PropertyType.IsGenericType ? property.PropertyType.GetGenericArguments().First() : null;
            if (itemType != null && (itemType.IsValueType || itemType == typeof(string))) return;
            itemsControl.ItemTemplate = DefaultItemTemplate;
        }

        /// <summary>
        /// SelectedItem goes to "Active", "Selected" or "Current" + the singular of the items'
        /// property name, the first that exists.
        /// </summary>
        private static void ConfigureSelectedItem(Selector selector, string path, Type viewModelType)
        {
            if (BindingOperations.GetBindingBase(selector, Selector.SelectedItemProperty) != null) return;
            var baseName = path.Substring(path.LastIndexOf('.') + 1);
            var singular = baseName.EndsWith("ies") ? baseName.Substring(0, baseName.Length - 3) + "y" : baseName.TrimEnd('s');
            var selectionName = new[] { "Active", "Selected", "Current" }
                .Select(prefix => prefix + singular)
                .FirstOrDefault(name => ViewModelBinder.GetPropertyCaseInsensitive(viewModelType, name) != null);
            if (selectionName == null) return;
            var selectionPath = path.Substring(0, path.Length - baseName.Length) + selectionName;
            BindingOperations.SetBinding(selector, Selector.SelectedItemProperty, new Binding(selectionPath) { Mode = BindingMode.TwoWay });
        }

        private static DataTemplate CreateDefaultItemTemplate()
        {
            var factory = new FrameworkElementFactory(typeof(ContentControl));
            factory.SetBinding(View.ModelProperty, new Binding());
            factory.SetValue(Control.IsTabStopProperty, false);
            factory.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);
            factory.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Stretch);
            var template = new DataTemplate { VisualTree = factory };
            template.Seal();
            return template;
        }
    }
}
