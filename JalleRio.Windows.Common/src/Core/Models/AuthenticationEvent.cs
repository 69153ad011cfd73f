namespace JalleRio.Windows.Common.Core.Models
{
    /// <summary>
    /// What an authentication result reports.
    /// </summary>
    public enum AuthenticationEvent
    {
        /// <summary>
        /// The user signed in interactively.
        /// </summary>
        Login,

        /// <summary>
        /// A stored sign-in was confirmed, e.g. at start-up or on a refresh.
        /// </summary>
        UserAuthenticated,

        UserLoggedOut
    }
}
