using JalleRio.Windows.Core.Interfaces.Lorvino;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Registered by the program; none of the first commit's code calls into it, so it has no
    /// members of its own.
    /// </summary>
    public class LorvinoXmlProcessor : ILorvinoXmlProcessor
    {
    }
}
