using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;

namespace JalleRio.Windows.Common.Services.Interfaces.Pitch
{
    /// <summary>
    /// The revocable view links of a presentation.
    /// </summary>
    public interface IPitchLinkService
    {
        /// <returns>The new link's id; null when it could not be created.</returns>
        Task<string> CreateLinkAsync(Oid oid, string name, bool visibleOnAnalytics, bool viewerIdentificationRequired);

        Task<bool> UpdateLinkAsync(string linkId, string name, bool visibleOnAnalytics, bool viewerIdentificationRequired);

        /// <summary>
        /// Null when the links could not be loaded.
        /// </summary>
        Task<RevocableLinkInfo[]> GetLinksAsync(Oid oid);

        /// <param name="disableAnalytics">Also stop showing the link's views in the analytics.</param>
        Task<bool> RevokeLinkAsync(string linkId, bool disableAnalytics);
    }
}
