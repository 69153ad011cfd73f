using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Models;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    public interface ITemplateService
    {
        /// <summary>
        /// The online template list, each template with the JSON it was read from; null when the
        /// list could not be downloaded.
        /// </summary>
        Task<IEnumerable<TemplateWithJson>> DownloadTemplatesJson(CancellationToken cancellationToken);
    }
}
