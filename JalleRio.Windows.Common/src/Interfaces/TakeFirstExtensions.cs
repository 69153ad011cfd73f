using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace JalleRio.Windows.Common.Interfaces
{
    public static class TakeFirstExtensions
    {
        /// <summary>
        /// The first value that matches, then completion.
        /// </summary>
        public static IObservable<T> TakeFirst<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return source.Where(predicate).Take(1);
        }

        /// <summary>
        /// Like <see cref="TakeFirst{T}"/>, but fails with a TimeoutException when no value
        /// matches within the given time.
        /// </summary>
        public static IObservable<T> TakeFirstWithTimeout<T>(this IObservable<T> source, Func<T, bool> predicate, TimeSpan timeout, IScheduler scheduler)
        {
            return source.TakeFirst(predicate).Timeout(timeout, scheduler);
        }

        /// <summary>
        /// Reads the value the source gives at once on subscription (a behaviour or replay
        /// subject's current value) without waiting; the fallback when it gives none.
        /// </summary>
        public static T TakeFirstImmediatelyWithFallback<T>(this IObservable<T> source, T fallback)
        {
            var value = fallback;
            using (source.Take(1).Subscribe(first => value = first))
            {
                return value;
            }
        }
    }
}
