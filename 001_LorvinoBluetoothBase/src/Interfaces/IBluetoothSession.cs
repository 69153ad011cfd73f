/*
 * Contract for a disposable session that reports its connection state and incoming navigation
 * commands as observables, and sends navigation commands out.
 */
using Lorvino.Bluetooth.Base.Model.Enums;
using Lorvino.Bluetooth.Base.Model.NavigationCommands;
using System;

namespace Lorvino.Bluetooth.Base.Interfaces
{
    public interface IBluetoothSession : IDisposable
    {
        bool IsBluetoothDisabled { get; }

        IObservable<BluetoothSessionState> StateChanged { get; }
        IObservable<NavigationCommand> NavigationCommandRequested { get; }

        void SendNavigationCommand(NavigationCommand command);
    }
}
