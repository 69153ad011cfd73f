namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// The sign-in session the preferences storage streams to its observers. The first commit
    /// reads none of its members.
    /// </summary>
    public class SessionData
    {
    }
}
