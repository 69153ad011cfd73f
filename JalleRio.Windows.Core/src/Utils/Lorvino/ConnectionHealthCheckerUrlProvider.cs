using System;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// The connection health checker probes the same base URL the backend requests go to.
    /// </summary>
    public class ConnectionHealthCheckerUrlProvider : IConnectionHealthCheckerUrlProvider
    {
        private readonly IFluentRequestFactory requestFactory;

        public ConnectionHealthCheckerUrlProvider(IFluentRequestFactory requestFactory)
        {
            this.requestFactory = requestFactory;
        }

        public Uri HealthCheckUrl => requestFactory.BaseUrl;
    }
}
