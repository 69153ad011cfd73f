using System.IO;
using System.Reflection;

namespace JalleRio.Windows.Desktop.Utils
{
    public static class AssemblyHelper
    {
        /// <summary>
        /// The folder of the program's executable (the entry assembly; the calling one when there is
        /// none, e.g. under a test runner). Empty when it cannot be determined.
        /// </summary>
        public static string GetExecutingAssemblyDirectoryPath()
        {
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
            var location = assembly.Location;
            return string.IsNullOrEmpty(location) ? string.Empty : Path.GetDirectoryName(location) ?? string.Empty;
        }
    }
}
