using System;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Many readers or one writer; each lock is held until the returned object is disposed. A
    /// thread that holds a lock may take it again.
    /// </summary>
    public interface IReaderWriterLock
    {
        IDisposable ReadLock();

        IDisposable WriteLock();
    }
}
