using System;
using System.Reactive.Concurrency;
using System.Threading.Tasks;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// The schedulers and timings the app works with, injected so that tests can replace them.
    /// </summary>
    public interface ISchedulerHelper
    {
        /// <summary>
        /// Runs work on the UI thread.
        /// </summary>
        IScheduler UIScheduler { get; }

        /// <summary>
        /// Runs timers and background work off the UI thread.
        /// </summary>
        IScheduler TimerScheduler { get; }

        /// <summary>
        /// How long a temporary notice (e.g. a failure message) stays visible.
        /// </summary>
        TimeSpan TemporaryMessagesVisibleTime { get; }

        /// <summary>
        /// The shortest time a loading state is shown, so that it does not flash.
        /// </summary>
        TimeSpan MinimumLoadingTime { get; }

        /// <summary>
        /// Runs the action in the background without the caller waiting for it.
        /// </summary>
        void ScheduleTaskToRun(Action action);

        /// <summary>
        /// Starts the task in the background without the caller waiting for it.
        /// </summary>
        void ScheduleTaskToRun(Func<Task> taskFactory);

        /// <summary>
        /// Starts measuring time from now.
        /// </summary>
        ITimeMeasure StartTimeMeasure();
    }
}
