/*
 * Exposes the shared application settings manager through the pitch-specific interface, passing
 * file access and serialization helpers to the base class unchanged.
 */
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Desktop.Utils;

namespace Lorvino.Pitch.Utils.App
{
    public class PitchApplicationSettingsManager : ApplicationSettingsManager, Interfaces.IPitchApplicationSettingsManager
    {
        public PitchApplicationSettingsManager(IFileManager fileManager, ISerializationHelper serializationHelper)
            : base(fileManager, serializationHelper)
        {
        }
    }
}
