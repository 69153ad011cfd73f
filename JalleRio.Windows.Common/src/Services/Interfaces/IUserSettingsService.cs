namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// The user's settings kept online. The first commit only passes it on and calls none of its
    /// members.
    /// </summary>
    public interface IUserSettingsService
    {
    }
}
