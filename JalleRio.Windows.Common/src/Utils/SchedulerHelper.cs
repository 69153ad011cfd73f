using System;
using System.Reactive.Concurrency;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;

namespace JalleRio.Windows.Common.Utils
{
    public class SchedulerHelper : ISchedulerHelper
    {
        /// <summary>
        /// Create it on the UI thread: the context current then (the WPF dispatcher's, in the app)
        /// carries the UI work. Without a context, UI work goes to the thread pool.
        /// </summary>
        public SchedulerHelper()
        {
            UIScheduler = new SynchronizationContextScheduler(SynchronizationContext.Current ?? new SynchronizationContext());
        }

        public IScheduler UIScheduler { get; }

        public IScheduler TimerScheduler => DefaultScheduler.Instance;

        public TimeSpan TemporaryMessagesVisibleTime => TimeSpan.FromSeconds(5);

        public TimeSpan MinimumLoadingTime => TimeSpan.FromSeconds(1);

        public void ScheduleTaskToRun(Action action)
        {
            Task.Run(action).Forget();
        }

        public void ScheduleTaskToRun(Func<Task> taskFactory)
        {
            Task.Run(taskFactory).Forget();
        }

        public ITimeMeasure StartTimeMeasure()
        {
            return new TimeMeasure(TimerScheduler, MinimumLoadingTime);
        }
    }
}
