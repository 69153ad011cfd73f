/*
 * Forwards calls to two delegates given at construction: one decides whether a result type can be
 * handled, the other turns a result object into a CefRequestResponse.
 */
using System;
using JalleRio.Windows.Desktop.Utils.CEF.Models;

namespace Lorvino.Pitch.Utils.Cef
{
    public class EditorServiceCallResultSerializer
    {
        private readonly Func<Type, bool> isSupportedValidator;
        private readonly Func<object, CefRequestResponse> serializer;

        public EditorServiceCallResultSerializer(
            Func<Type, bool> isSupportedValidator,
            Func<object, CefRequestResponse> serializer)
        {
            // A null delegate fails construction, so IsSupported and Serialize can call both
            // without checks.
            this.isSupportedValidator = isSupportedValidator ?? throw new ArgumentException("Validator is null");
            this.serializer = serializer ?? throw new ArgumentException("Serializer is null");
        }

        public bool IsSupported(Type type)
        {
            return isSupportedValidator(type);
        }

        public CefRequestResponse Serialize(object result)
        {
            return serializer(result);
        }
    }
}
