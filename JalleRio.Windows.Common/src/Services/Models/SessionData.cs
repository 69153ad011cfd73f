namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// A sign-in session: the tokens the backend issued for it.
    /// </summary>
    public class SessionData
    {
        public string SessionToken { get; set; }

        public string CsrfToken { get; set; }
    }
}
