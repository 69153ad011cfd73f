using System;

namespace JalleRio.Windows.Core.Interfaces.Threading
{
    /// <summary>
    /// The answer to a request to change a guarded state; disposing it gives the right back.
    /// </summary>
    public interface IExclusiveAccess : IDisposable
    {
        bool CanChangeState { get; }
    }
}
