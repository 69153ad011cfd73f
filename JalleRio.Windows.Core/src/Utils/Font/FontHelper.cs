using JalleRio.Windows.Core.Interfaces.Font;

namespace JalleRio.Windows.Core.Utils.Font
{
    /// <summary>
    /// Injected by the first commit, which calls nothing on it.
    /// </summary>
    public class FontHelper : IFontHelper
    {
    }
}
