/*
 * Registers the app's URL scheme if absent and evaluates incoming scheme URLs.
 */
namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchAppScheme
    {
        void RegisterSchemeIfNotPresent();
        void Evaluate(string lorvinoSchemeUrl);
    }
}
