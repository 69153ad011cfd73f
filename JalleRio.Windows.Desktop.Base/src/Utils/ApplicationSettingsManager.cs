using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// The application-wide settings kept in files; a program adds its own.
    /// </summary>
    public abstract class ApplicationSettingsManager : IApplicationSettingsManager
    {
        protected ApplicationSettingsManager(IFileManager fileManager, ISerializationHelper serializationHelper)
        {
        }
    }
}
