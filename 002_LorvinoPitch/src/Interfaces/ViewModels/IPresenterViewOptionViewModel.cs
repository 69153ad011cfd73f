/*
 * A presenter view option that exposes only its display text.
 */
namespace Lorvino.Pitch.Interfaces.ViewModels
{
    public interface IPresenterViewOptionViewModel
    {
        string Text { get; }
    }
}
