/*
 * Sets the app-name registry key sub-path to "Pitch".
 */
using JalleRio.Windows.Desktop;

namespace Lorvino.Pitch.Utils
{
    public class PitchRegistryStorage: RegistryStorage
    {
        public override string AppNameRegistryKeySubPath => "Pitch";
    }
}
