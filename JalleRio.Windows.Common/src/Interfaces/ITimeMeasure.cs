using System;
using System.Reactive;
using System.Threading.Tasks;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Time measured from the moment the measure was started. Disposing it drops the
    /// notifications that are still pending.
    /// </summary>
    public interface ITimeMeasure : IDisposable
    {
        /// <summary>
        /// Emits once when the given time has passed since the start, at once if it already has.
        /// </summary>
        IObservable<Unit> NotifyWhenTimePassed(TimeSpan time);

        /// <summary>
        /// Completes when the minimum loading time has passed since the start.
        /// </summary>
        Task EnsureMinimumLoadingTimePassed();
    }
}
