using System;
using System.Reactive.Disposables;
using System.Threading;
using JalleRio.Windows.Common.Interfaces;

namespace JalleRio.Windows.Common.Utils
{
    /// <summary>
    /// A thread that holds the read lock cannot take the write lock; take the write lock first.
    /// </summary>
    public class SlimReaderWriterLock : IReaderWriterLock
    {
        private readonly ReaderWriterLockSlim readerWriterLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        public IDisposable ReadLock()
        {
            readerWriterLock.EnterReadLock();
            return Disposable.Create(readerWriterLock.ExitReadLock);
        }

        public IDisposable WriteLock()
        {
            readerWriterLock.EnterWriteLock();
            return Disposable.Create(readerWriterLock.ExitWriteLock);
        }
    }
}
