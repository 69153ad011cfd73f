/*
 * Notes the scheduler's time at construction and lets callers wait until a span has passed since
 * then. Disposing ends every wait at once, so EnsureMinimumLoadingTimePassed completes at the
 * minimum time or at disposal.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;

namespace JalleRio.Windows.Common.Utils
{
    public sealed class TimeMeasure : ITimeMeasure
    {
        private readonly IScheduler scheduler;
        private readonly TimeSpan minimumLoadingTime;
        private readonly DateTimeOffset start;
        /// <summary>
        /// Replays the disposal to late subscribers, so a notification asked for after Dispose
        /// completes at once.
        /// </summary>
        private readonly AsyncSubject<Unit> disposed = new AsyncSubject<Unit>();

        public TimeMeasure(IScheduler scheduler, TimeSpan minimumLoadingTime)
        {
            this.scheduler = scheduler;
            this.minimumLoadingTime = minimumLoadingTime;
            start = scheduler.Now;
        }

        public IObservable<Unit> NotifyWhenTimePassed(TimeSpan time)
        {
            // The due time is absolute: with start at 0 and a 1 s span, a call at 0.3 s fires at 1
            // s, and one made after 1 s fires at once.
            return Observable.Timer(start + time, scheduler).Select(_ => Unit.Default).TakeUntil(disposed);
        }

        public Task EnsureMinimumLoadingTimePassed()
        {
            // DefaultIfEmpty gives a sequence cut short by disposal an element, so the task still
            // completes.
            return NotifyWhenTimePassed(minimumLoadingTime).DefaultIfEmpty().ToTask();
        }

        public void Dispose()
        {
            disposed.OnNext(Unit.Default);
            disposed.OnCompleted();
        }
    }
}
