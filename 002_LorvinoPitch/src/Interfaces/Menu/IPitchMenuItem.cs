/*
 * Describes one mergeable menu entry, covering its display, state, command and keyboard shortcut,
 * and can be updated from another item.
 */
using Caliburn.Micro;
using System.Windows.Input;

namespace Lorvino.Pitch.Interfaces.Menu
{
    public interface IPitchMenuItem : IPitchMergeableItem, INotifyPropertyChangedEx
    {
        string Header { get; }

        bool IsEnabled { get; }

        bool IsVisible { get; }

        bool IsDivider { get; }

        ICommand Command { get; }

        /// <summary>
        /// Nullable, so an item may carry no key at all; ModifierKey has no such null state.
        /// </summary>
        Key? ShortcutKey { get; }

        ModifierKeys ModifierKey { get; }

        string ShortCutText { get; }

        void Update(IPitchMenuItem newItem);
    }
}
