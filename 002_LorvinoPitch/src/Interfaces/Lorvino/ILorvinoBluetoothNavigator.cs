/*
 * Bluetooth navigation: connect at a step index and an action index with a bool result, send
 * navigation commands, and disconnect.
 */
using Lorvino.Bluetooth.Base.Model.NavigationCommands;

namespace Lorvino.Pitch.Interfaces.Lorvino
{
    public interface ILorvinoBluetoothNavigator
    {
        bool ConnectToBluetooth(int stepIndex, int actionIndex);

        void Disconnect();
        
        void Navigate(NavigationCommand command);
    }
}
