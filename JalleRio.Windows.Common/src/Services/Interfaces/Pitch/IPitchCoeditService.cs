using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models.Coedit;

namespace JalleRio.Windows.Common.Services.Interfaces.Pitch
{
    public interface IPitchCoeditService
    {
        /// <summary>
        /// Sends the local XML to the coedit server to merge.
        /// </summary>
        /// <param name="syncInfo">The SyncInfo of the last merge; null to get the server's whole
        /// copy back.</param>
        /// <returns>Null when the server could not be reached.</returns>
        Task<CoeditUploadResult> UploadLorvinoXmlAsync(Oid oid, string lorvinoXml, string syncInfo);
    }
}
