using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Services.Services
{
    /// <summary>
    /// Keeps the signed-in user's session and CSRF tokens in memory for the service clients; it also
    /// serves as the CSRF token provider.
    /// </summary>
    public class ServiceTokenStore : IServiceTokenStore, ICsrfTokenProvider
    {
        public string SessionToken { get; set; }

        public string CsrfToken { get; set; }
    }
}
