using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Common.Services.Models.Tokens;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// Server-side media conversion (e.g. a presentation file to pages): start, poll, finish.
    /// </summary>
    public interface IConversionService
    {
        /// <summary>
        /// Null when no token could be had.
        /// </summary>
        Task<MediaConversionToken> GetStartConversionTokenAsync();

        /// <param name="conversionData">The form-URL-encoded request body.</param>
        Task<ServiceRequestResult<StartConversionResult>> StartConversionAsync(MediaConversionToken startConversionToken, byte[] conversionData);

        Task<ServiceRequestResult<ConversionStatusResult>> CheckConversionAsync(MediaConversionToken conversionStatusToken, CancellationToken cancellationToken);

        Task<ServiceRequestResult<FinishConversionResult>> FinishConversionAsync(MediaConversionToken conversionFinishedToken, IDictionary<string, string> parameters);
    }
}
