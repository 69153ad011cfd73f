using System.Threading.Tasks;

namespace JalleRio.Windows.Common.Utils
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Lets a task run on without waiting for it; a fault is observed here, so it never
        /// surfaces later as an unobserved task exception.
        /// </summary>
        public static void Forget(this Task task)
        {
            task?.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
