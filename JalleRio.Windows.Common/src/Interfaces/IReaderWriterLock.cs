using System;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// The write side of a readers-writer lock: held until the returned object is disposed. A
    /// thread that holds it may take it again.
    /// </summary>
    public interface IReaderWriterLock
    {
        IDisposable WriteLock();
    }
}
