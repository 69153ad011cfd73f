/*
 * Names three connection states: initializing, connected and closed.
 */
namespace Lorvino.Bluetooth.Model
{
    public enum ClickerState
    {
        Initializing,
        Connected,
        Closed
    }
}
