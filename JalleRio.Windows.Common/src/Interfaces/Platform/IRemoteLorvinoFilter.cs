using JalleRio.Windows.Common.Services.Models;

namespace JalleRio.Windows.Common.Interfaces.Platform
{
    /// <summary>
    /// Decides which presentations of the user's online folders this app can open.
    /// </summary>
    public interface IRemoteLorvinoFilter
    {
        bool IsLorvinoSupported(RemoteLorvinoInFolder remoteLorvino);
    }
}
