using System;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Utils;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// A screen that also offers the Caliburn.Micro 3 close members (TryClose, CanClose with a
    /// callback, OnDeactivate) on top of the asynchronous ones.
    /// </summary>
    public abstract class ScreenBase : Screen
    {
        /// <summary>
        /// Asks the conductor or window of this screen to close it; CanClose may refuse.
        /// </summary>
        public virtual void TryClose()
        {
            TryCloseAsync().Forget();
        }

        /// <summary>
        /// Answers through <paramref name="callback"/> whether the screen may close; true by default.
        /// </summary>
        public virtual void CanClose(Action<bool> callback)
        {
            callback(true);
        }

        public override Task<bool> CanCloseAsync(CancellationToken cancellationToken = default)
        {
            var answer = new TaskCompletionSource<bool>();
            CanClose(canClose => answer.TrySetResult(canClose));
            return answer.Task;
        }

        /// <summary>
        /// Called when the screen is deactivated; <paramref name="close"/> is true when it is closed.
        /// </summary>
        protected virtual void OnDeactivate(bool close)
        {
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            OnDeactivate(close);
            await base.OnDeactivateAsync(close, cancellationToken);
        }
    }
}
