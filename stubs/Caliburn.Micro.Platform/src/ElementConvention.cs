// Stand-in for the WPF platform part of Caliburn.Micro (not served here): how a kind of element is bound by convention.
using System;
using System.Reflection;
using System.Windows;

namespace Caliburn.Micro
{
    public class ElementConvention
    {
        /// <summary>
        /// The property bound to the view model property named like the element (may depend on the
        /// element).
        /// </summary>
        public Func<DependencyObject, DependencyProperty> GetBindableProperty { get; set; }

        /// <summary>
        /// The element property an action parameter named like the element gets.
        /// </summary>
        public string ParameterProperty { get; set; }

        /// <summary>
        /// The event that triggers the view model method named like the element.
        /// </summary>
        public string EventName { get; set; }

        /// <summary>
        /// Binds the element to the property at path of the view model type; false when nothing was
        /// bound.
        /// </summary>
        public Func<Type, string, PropertyInfo, FrameworkElement, ElementConvention, bool> ApplyBinding { get; set; }
    }
}
