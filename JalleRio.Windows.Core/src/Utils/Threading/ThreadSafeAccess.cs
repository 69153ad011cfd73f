using System;
using System.Reactive.Disposables;
using JalleRio.Windows.Core.Interfaces.Threading;

namespace JalleRio.Windows.Core.Utils.Threading
{
    /// <summary>
    /// One holder at a time may change the guarded state, and only while nobody forbids it.
    /// Neither call waits: a request that cannot be granted answers at once with
    /// <see cref="IExclusiveAccess.CanChangeState"/> false. The right may be held across awaits.
    /// </summary>
    public class ThreadSafeAccess : IThreadSafeAccess
    {
        private readonly object gate = new object();
        private bool isHeld;
        private int prohibitionCount;

        public IExclusiveAccess RequestStateChange()
        {
            lock (gate)
            {
                if (isHeld || prohibitionCount > 0)
                {
                    return new ExclusiveAccess(false, null);
                }

                isHeld = true;
                return new ExclusiveAccess(true, Release);
            }
        }

        public IDisposable ProhibitStateChange()
        {
            lock (gate)
            {
                prohibitionCount++;
            }

            return Disposable.Create(() =>
            {
                lock (gate)
                {
                    prohibitionCount--;
                }
            });
        }

        private void Release()
        {
            lock (gate)
            {
                isHeld = false;
            }
        }
    }
}
