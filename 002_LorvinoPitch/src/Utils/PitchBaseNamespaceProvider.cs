/*
 * Supplies the fixed base namespace string "Lorvino.Pitch" as an IBaseNamespaceProvider.
 */
using JalleRio.Windows.Desktop.Interfaces;

namespace Lorvino.Pitch.Utils
{
    public class PitchBaseNamespaceProvider : IBaseNamespaceProvider
    {
        public string BaseNamespace => "Lorvino.Pitch";
    }
}
