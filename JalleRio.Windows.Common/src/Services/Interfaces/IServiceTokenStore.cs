namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// Keeps the tokens the backend services issue to the signed-in user; the service clients send
    /// them with each request.
    /// </summary>
    public interface IServiceTokenStore
    {
        /// <summary>
        /// Null when nobody is signed in.
        /// </summary>
        string SessionToken { get; set; }

        /// <summary>
        /// The token that guards the backend's state-changing requests; null when nobody is signed in.
        /// </summary>
        string CsrfToken { get; set; }
    }
}
