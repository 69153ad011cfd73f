/*
 * Main menu view model exposing its drop-down items, commands for sync, logout, search and
 * creating a Lorvino, and key gestures for sync, search, logout, exit and new Lorvino; it raises
 * property changes and is disposable.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Lorvino.Pitch.Models;
using Caliburn.Micro;
using JalleRio.Windows.Core.Models;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchMainMenuViewModel : INotifyPropertyChangedEx, IDisposable
    {
        ReadOnlyObservableCollection<SimpleDropDownMenu> MenuItems { get; }

        CommandBase SyncPrezisCommand { get; }

        CommandBase LogoutCommand { get; }

        CommandBase SearchCommand { get; }

        CommandBase NewLorvinoCommand { get; }

        KeyGesture SyncGesture { get; }

        KeyGesture SearchGesture { get; }

        KeyGesture LogoutGesture { get; }

        KeyGesture ExitGesture { get; }

        KeyGesture NewLorvinoGesture { get; }
    }
}
