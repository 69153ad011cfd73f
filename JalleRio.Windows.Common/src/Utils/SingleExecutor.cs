/*
 * A lock-free gate letting one holder in at a time: TryToAcquire atomically turns 0 into 1 and
 * succeeds only if it saw 0.
 */
using System.Threading;
using JalleRio.Windows.Common.Interfaces;

namespace JalleRio.Windows.Common.Utils
{
    public class SingleExecutor : ISingleExecutor
    {
        private int acquired;

        public bool TryToAcquire()
        {
            return Interlocked.CompareExchange(ref acquired, 1, 0) == 0;
        }

        public void Release()
        {
            Interlocked.Exchange(ref acquired, 0);
        }
    }
}
