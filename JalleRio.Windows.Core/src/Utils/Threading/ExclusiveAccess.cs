using System;
using System.Threading;
using JalleRio.Windows.Core.Interfaces.Threading;

namespace JalleRio.Windows.Core.Utils.Threading
{
    /// <summary>
    /// An answer of <see cref="ThreadSafeAccess"/>; a granted right is given back once.
    /// </summary>
    internal class ExclusiveAccess : IExclusiveAccess
    {
        private Action release;

        public ExclusiveAccess(bool canChangeState, Action release)
        {
            CanChangeState = canChangeState;
            this.release = release;
        }

        public bool CanChangeState { get; }

        public void Dispose()
        {
            Interlocked.Exchange(ref release, null)?.Invoke();
        }
    }
}
