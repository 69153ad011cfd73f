// Stand-in for Xilium.CefGlue's CefCallback (CEF is not served here): lets a handler tell the browser to go on or give up, later.
using System.Threading.Tasks;

namespace Xilium.CefGlue
{
    public sealed class CefCallback
    {
        private TaskCompletionSource<bool> completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        /// <summary>
        /// Stand-in only: completes with true on Continue and false on Cancel.
        /// </summary>
        public Task<bool> Completion => completion.Task;

        public void Continue() => completion.TrySetResult(true);

        public void Cancel() => completion.TrySetResult(false);

        /// <summary>
        /// Stand-in only: makes the callback usable for the next wait.
        /// </summary>
        internal void Reset() => completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
    }
}
