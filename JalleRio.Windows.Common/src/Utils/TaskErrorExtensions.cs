using System.Threading.Tasks;

namespace JalleRio.Windows.Common.Utils
{
    public static class TaskErrorExtensions
    {
        /// <summary>
        /// Completes when the task ends, whether it succeeded, failed or was cancelled.
        /// </summary>
        public static async Task IgnoreAllErrors(this Task task)
        {
            try
            {
                await task;
            }
            catch
            {
            }
        }
    }
}
