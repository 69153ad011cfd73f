/*
 * Turns a bool into 1 for true and 0 for false.
 */
namespace JalleRio.Windows.Common.Utils
{
    public static class BooleanExtensions
    {
        public static uint ToUint(this bool value)
        {
            return value ? 1u : 0u;
        }
    }
}
