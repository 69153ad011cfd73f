namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// The backend's anti-forgery token, for the requests the program's pages send.
    /// </summary>
    public interface ICsrfTokenProvider
    {
        /// <summary>
        /// Null when nobody is signed in.
        /// </summary>
        string CsrfToken { get; set; }
    }
}
