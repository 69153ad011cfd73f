using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Core.Interfaces.Sync
{
    /// <summary>
    /// The queue of sync commands waiting to run.
    /// </summary>
    public interface ISyncCommandList
    {
        /// <summary>
        /// Whether a command for the presentation is queued or running.
        /// </summary>
        bool Contains(Lid lid);
    }
}
