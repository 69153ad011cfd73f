using System;
using System.Reactive.Linq;

namespace JalleRio.Windows.Common.Utils
{
    public static class ObservableStreamExtensions
    {
        /// <summary>
        /// Emits the type's default value first, so that e.g. CombineLatest can emit before the
        /// source's first event.
        /// </summary>
        public static IObservable<T> StartWithDefault<T>(this IObservable<T> source)
        {
            return source.StartWith(default(T));
        }

        /// <summary>
        /// Values closer together than the interval are collapsed into the last one, emitted once
        /// the interval has passed without another; a zero interval passes every value on.
        /// </summary>
        public static IObservable<T> ThrottleIfNeeded<T>(this IObservable<T> source, TimeSpan interval)
        {
            return interval > TimeSpan.Zero ? source.Throttle(interval) : source;
        }
    }
}
