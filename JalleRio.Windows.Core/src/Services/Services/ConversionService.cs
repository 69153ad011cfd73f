using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Common.Services.Models.Tokens;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Services.Services
{
    /// <summary>
    /// Each step is addressed by the token the previous step returned.
    /// </summary>
    public class ConversionService : IConversionService
    {
        private readonly IFluentRequestFactory requestFactory;

        public ConversionService(IFluentRequestFactory requestFactory)
        {
            this.requestFactory = requestFactory;
        }

        public async Task<MediaConversionToken> GetStartConversionTokenAsync()
        {
            var response = await requestFactory.Create(HttpMethod.Post, "api/conversions/tokens").WithAuth().TrySendAsync();
            return response?.ReadJson<MediaConversionToken>();
        }

        public async Task<ServiceRequestResult<StartConversionResult>> StartConversionAsync(MediaConversionToken startConversionToken, byte[] conversionData)
        {
            var response = await requestFactory.Create(HttpMethod.Post, StepPath("start", startConversionToken))
                .WithAuth()
                .WithForm(conversionData)
                .TrySendAsync();
            return MediaUploaderService.ToResult<StartConversionResult>(response);
        }

        public async Task<ServiceRequestResult<ConversionStatusResult>> CheckConversionAsync(MediaConversionToken conversionStatusToken, CancellationToken cancellationToken)
        {
            var response = await requestFactory.Create(HttpMethod.Get, StepPath("status", conversionStatusToken)).WithAuth().TrySendAsync(cancellationToken);
            return MediaUploaderService.ToResult<ConversionStatusResult>(response);
        }

        public async Task<ServiceRequestResult<FinishConversionResult>> FinishConversionAsync(MediaConversionToken conversionFinishedToken, IDictionary<string, string> parameters)
        {
            var response = await requestFactory.Create(HttpMethod.Post, StepPath("finish", conversionFinishedToken))
                .WithAuth()
                .WithForm(HttpContentCreator.Encode(parameters ?? new Dictionary<string, string>()))
                .TrySendAsync();
            return MediaUploaderService.ToResult<FinishConversionResult>(response);
        }

        private static string StepPath(string step, MediaConversionToken token)
        {
            return "api/conversions/" + step + "/" + Uri.EscapeDataString(token?.Token ?? string.Empty);
        }
    }
}
