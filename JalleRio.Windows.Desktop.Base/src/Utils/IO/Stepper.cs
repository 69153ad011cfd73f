using System;

namespace JalleRio.Windows.Desktop.Utils.IO
{
    /// <summary>
    /// Reports the progress of a known number of equal steps as a share between a start and an
    /// end value (e.g. the copying part of an export, from 0.2 to 0.9 of the whole).
    /// </summary>
    public class Stepper
    {
        private readonly IObserver<double> progressObserver;
        private readonly int stepCount;
        private readonly double startProgress;
        private readonly double endProgress;

        public Stepper(IObserver<double> progressObserver, int stepCount, double startProgress, double endProgress)
        {
            this.progressObserver = progressObserver;
            this.stepCount = Math.Max(stepCount, 0);
            this.startProgress = startProgress;
            this.endProgress = endProgress;
        }

        public int CompletedSteps { get; private set; }

        /// <summary>
        /// The progress after the completed steps; never beyond the end value.
        /// </summary>
        public double Progress => stepCount == 0
            ? endProgress
            : startProgress + (endProgress - startProgress) * Math.Min(CompletedSteps, stepCount) / stepCount;

        public void Step()
        {
            CompletedSteps++;
            progressObserver?.OnNext(Progress);
        }
    }
}
