using System.Threading.Tasks;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Refreshes the program's downloaded data (fonts …) at start-up and after sign-in.
    /// </summary>
    public interface IApplicationDataUpdater
    {
        Task UpdateDataAsync();

        Task UpdateDataThatRequiresAuthenticationAsync();
    }
}
