using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JalleRio.Windows.Common.Interfaces;
using Newtonsoft.Json.Linq;

namespace JalleRio.Windows.Services.Services
{
    /// <summary>
    /// Turns the values of an editor call (the query of a GET, the JSON object body of any other
    /// request) into the arguments of the native method it calls, matched by parameter name. A value
    /// that does not fit its parameter's type throws.
    /// </summary>
    public static class BoxfishToNativeValueHelper
    {
        private static readonly MethodInfo DeserializeMethod = typeof(ISerializationHelper).GetMethod(nameof(ISerializationHelper.Deserialize));

        /// <summary>
        /// A query value is taken as it is for a string parameter, as a member name for an enum and
        /// as JSON otherwise.
        /// </summary>
        public static IEnumerable<BoxfishParameterValue> GetValuesFrom(ParameterInfo[] parameterInfos, Dictionary<string, string> queryValues,
            ISerializationHelper serializationHelper)
        {
            return parameterInfos.Select(parameter =>
            {
                if (queryValues == null || !queryValues.TryGetValue(parameter.Name, out var text))
                {
                    return WithoutValue(parameter);
                }

                var type = Nullable.GetUnderlyingType(parameter.ParameterType) ?? parameter.ParameterType;
                object value;
                if (type == typeof(string))
                {
                    value = text;
                }
                else if (type.IsEnum)
                {
                    value = Enum.Parse(type, text, true);
                }
                else
                {
                    value = Invoke(DeserializeMethod.MakeGenericMethod(parameter.ParameterType), serializationHelper, text);
                }

                return new BoxfishParameterValue(parameter.Name, value, true, parameter.HasDefaultValue);
            }).ToList();
        }

        public static IEnumerable<BoxfishParameterValue> GetValuesFrom(ParameterInfo[] parameterInfos, JToken jsonValues)
        {
            var values = jsonValues as JObject;
            return parameterInfos.Select(parameter =>
            {
                var token = values?.GetValue(parameter.Name, StringComparison.Ordinal);
                if (token == null)
                {
                    return WithoutValue(parameter);
                }

                var value = token.Type == JTokenType.Null ? null : token.ToObject(parameter.ParameterType);
                return new BoxfishParameterValue(parameter.Name, value, true, parameter.HasDefaultValue);
            }).ToList();
        }

        private static BoxfishParameterValue WithoutValue(ParameterInfo parameter)
        {
            return new BoxfishParameterValue(parameter.Name, parameter.HasDefaultValue ? parameter.DefaultValue : null, false, parameter.HasDefaultValue);
        }

        /// <summary>
        /// Calls the method, passing on the exception it throws rather than a wrapper.
        /// </summary>
        private static object Invoke(MethodInfo method, object target, string argument)
        {
            try
            {
                return method.Invoke(target, new object[] { argument });
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                throw e.InnerException;
            }
        }
    }
}
