/*
 * Provides system information as a single string, with Initialize as a separate step from
 * GetInformation.
 */
namespace Lorvino.Pitch.Interfaces
{
    public interface ISystemInfoProvider
    {
        void Initialize();

        string GetInformation();
    }
}
