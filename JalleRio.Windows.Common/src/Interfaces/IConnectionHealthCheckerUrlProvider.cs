using System;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// The address the connection health checker probes: the backend's base URL.
    /// </summary>
    public interface IConnectionHealthCheckerUrlProvider
    {
        Uri HealthCheckUrl { get; }
    }
}
