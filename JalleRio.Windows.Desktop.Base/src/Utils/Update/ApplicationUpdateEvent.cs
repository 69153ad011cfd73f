namespace JalleRio.Windows.Desktop.Utils.Update
{
    /// <summary>
    /// One step of a running update, reported while it downloads and installs.
    /// </summary>
    public abstract class ApplicationUpdateEvent
    {
        protected ApplicationUpdateEvent(double progressValue)
        {
            ProgressValue = progressValue;
        }

        /// <summary>
        /// Progress of the current phase, 0 to 100.
        /// </summary>
        public double ProgressValue { get; }
    }
}
