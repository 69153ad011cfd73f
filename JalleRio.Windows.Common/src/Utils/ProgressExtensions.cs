using System;

namespace JalleRio.Windows.Common.Utils
{
    /// <summary>
    /// Progress in percent (0-100) of one of several equal steps, turned into the progress of
    /// the whole.
    /// </summary>
    public static class ProgressExtensions
    {
        /// <summary>
        /// Step <paramref name="stepIndex"/> (from 0) of <paramref name="stepCount"/> at
        /// <paramref name="progress"/> percent: 50 in step 1 of 4 gives 37.5.
        /// </summary>
        public static double ToCumulativeProgress(this double progress, int stepIndex, int stepCount)
        {
            return (stepIndex * 100 + progress) / stepCount;
        }

        public static void NotifyProgress(this IObserver<double> observer, double progress, int stepIndex, int stepCount)
        {
            observer.OnNext(progress.ToCumulativeProgress(stepIndex, stepCount));
        }
    }
}
