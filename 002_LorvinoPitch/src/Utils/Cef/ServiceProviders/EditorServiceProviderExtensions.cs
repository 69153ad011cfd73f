/*
 * Wraps a value, null included, in an already-completed task for synchronous interface methods.
 */
using System.Threading.Tasks;

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
    public static class EditorServiceProviderExtensions
    {
        public static Task<T> ToTaskResult<T>(this T returnValue)
        {
            return Task.FromResult(returnValue);
        }
    }
}
