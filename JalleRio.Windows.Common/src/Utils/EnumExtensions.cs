using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;

namespace JalleRio.Windows.Common.Utils
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The attribute on the value's declaration; null when it has none.
        /// </summary>
        public static T GetAttribute<T>(this Enum value) where T : Attribute
        {
            return value.GetType().GetField(value.ToString())?.GetCustomAttribute<T>();
        }

        /// <summary>
        /// The value's serialised name ([EnumMember]), else its [Description], else its name.
        /// </summary>
        public static string Description(this Enum value)
        {
            return value.GetAttribute<EnumMemberAttribute>()?.Value ?? value.GetAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }
    }
}
