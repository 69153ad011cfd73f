namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// Keeps the tokens the backend services issue to the signed-in user. The first commit only
    /// passes it on and calls none of its members.
    /// </summary>
    public interface IServiceTokenStore
    {
    }
}
