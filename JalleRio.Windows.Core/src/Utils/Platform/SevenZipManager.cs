using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Core.Utils.Platform
{
    /// <summary>
    /// Injected by the first commit, which calls nothing on it: portable files are zipped by the
    /// portable file creator itself.
    /// </summary>
    public class SevenZipManager : ISevenZipManager
    {
    }
}
