namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// The signed-in user's account and licences. The first commit only passes it on and calls none
    /// of its members.
    /// </summary>
    public interface IUserService
    {
    }
}
