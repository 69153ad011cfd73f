/*
 * Hands out the write side of a recursive reader-writer lock as a disposable; each disposal exits
 * once, and must happen on the entering thread.
 */
using System;
using System.Reactive.Disposables;
using System.Threading;
using JalleRio.Windows.Common.Interfaces;

namespace JalleRio.Windows.Common.Utils
{
    public class SlimReaderWriterLock : IReaderWriterLock
    {
        private readonly ReaderWriterLockSlim readerWriterLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        public IDisposable WriteLock()
        {
            readerWriterLock.EnterWriteLock();
            return Disposable.Create(readerWriterLock.ExitWriteLock);
        }
    }
}
