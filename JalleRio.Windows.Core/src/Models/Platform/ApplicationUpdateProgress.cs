namespace JalleRio.Windows.Core.Models.Platform
{
    /// <summary>
    /// How far an application update has got: its step and the step's progress (0–100).
    /// </summary>
    public class ApplicationUpdateProgress
    {
        public ApplicationUpdateProgress(ApplicationUpdateEventType eventType, double progress)
        {
            EventType = eventType;
            Progress = progress;
        }

        public ApplicationUpdateEventType EventType { get; }

        public double Progress { get; }
    }
}
