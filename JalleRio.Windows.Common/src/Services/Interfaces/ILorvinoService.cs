using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// The user's online presentations.
    /// </summary>
    public interface ILorvinoService
    {
        /// <summary>
        /// Null when the presentation could not be created.
        /// </summary>
        Task<RemoteLorvinoV4> CreateRemoteLorvinoAsync(string schemaVersion, DesktopPrivacyLevel privacyLevel, CancellationToken cancellationToken = default(CancellationToken), string title = null);

        Task<bool> DeleteRemoteLorvinoAsync(Oid oid);

        /// <summary>
        /// The presentations of the user's account (owned and shared); null when the server could not be reached.
        /// </summary>
        Task<RemoteLorvinoInFolder[]> GetRemoteLorvinosAsync();

        /// <summary>
        /// Gives the online presentation a new title; false when the server refused or could not be reached.
        /// </summary>
        Task<bool> RenameRemoteLorvinoAsync(Oid oid, string title);

        /// <summary>
        /// Sets who can see the online presentation; false when the server refused or could not be reached.
        /// </summary>
        Task<bool> ChangePrivacyAsync(Oid oid, DesktopPrivacyLevel privacyLevel);
    }
}
