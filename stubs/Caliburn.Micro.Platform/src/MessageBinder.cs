// Stand-in for the WPF platform part of Caliburn.Micro (not served here): resolves the arguments of an action method.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Caliburn.Micro
{
    public static class MessageBinder
    {
        /// <summary>
        /// Values a parameter named like a key without the "$" gets.
        /// </summary>
        public static readonly Dictionary<string, Func<ActionExecutionContext, object>> SpecialValues =
            new Dictionary<string, Func<ActionExecutionContext, object>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A parameter gets its special value, else the convention value of the element of the view named like it
        /// (e.g. a TextBox's Text), else its default value; each converted to the parameter's type.
        /// </summary>
        public static object[] DetermineParameters(ActionExecutionContext context, ParameterInfo[] requiredParameters)
        {
            return requiredParameters.Select(parameter =>
            {
                if (SpecialValues.TryGetValue("$" + parameter.Name, out var resolver))
                {
                    return CoerceValue(parameter.ParameterType, resolver(context));
                }
                if ((context.View as FrameworkElement)?.FindName(parameter.Name) is FrameworkElement element)
                {
                    var propertyName = ConventionManager.GetElementConvention(element.GetType())?.ParameterProperty ?? "DataContext";
                    return CoerceValue(parameter.ParameterType, element.GetType().GetProperty(propertyName)?.GetValue(element));
                }
                return parameter.HasDefaultValue ? parameter.DefaultValue : CoerceValue(parameter.ParameterType, null);
            }).ToArray();
        }

        public static object CoerceValue(Type destinationType, object providedValue)
        {
            if (providedValue == null || providedValue == DependencyProperty.UnsetValue)
            {
                return destinationType.IsValueType ? Activator.CreateInstance(destinationType) : null;
            }
            if (destinationType.IsInstanceOfType(providedValue)) return providedValue;
            try
            {
                if (destinationType.IsEnum)
                {
                    return providedValue is string text ? Enum.Parse(destinationType, text, true) : Enum.ToObject(destinationType, providedValue);
                }
                var converter = TypeDescriptor.GetConverter(destinationType);
                if (converter.CanConvertFrom(providedValue.GetType())) return converter.ConvertFrom(providedValue);
                return Convert.ChangeType(providedValue, destinationType, CultureInfo.CurrentUICulture);
            }
            catch (Exception)
            {
                return destinationType.IsValueType ? Activator.CreateInstance(destinationType) : null;
            }
        }
    }
}
