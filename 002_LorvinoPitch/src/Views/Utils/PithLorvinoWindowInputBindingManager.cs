/*
 * Mirrors the shortcut keys of the top menu's drop-down items into the window's input bindings and
 * into a lookup keyed by key and modifier. Each menu update collects the items that have a
 * shortcut and checks them against the lookup and the binding count. On a mismatch, both
 * collections are rebuilt on the UI scheduler: menu bindings first, then the bindings that existed
 * at construction. HandleKeyDownFromPitchEditor uses the same lookup, so keys pressed in the
 * editor run the menu's commands. Dispose ends the menu subscription.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Models;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Utils;

namespace Lorvino.Pitch.Views.Utils
{
    public class PithLorvinoWindowInputBindingManager : IPithLorvinoWindowInputBindingManager, IDisposable
    {
        private readonly InputBindingCollection inputBindings;
        private readonly TopMenu topMenu;
        /// <summary>
        /// This snapshot of the bindings present at construction is re-added after the menu
        /// bindings on every rebuild; a null collection gives an empty list.
        /// </summary>
        private readonly List<InputBinding> alreadyDefinedInputBindings;
        /// <summary>
        /// Keyed by the GetHashCodeForKeyEvent value; because entries are added with TryAdd, the
        /// first command stored for a gesture is the one kept.
        /// </summary>
        private readonly ConcurrentDictionary<int, ICommand> keyBindingCommands;
        private readonly List<IDisposable> subscriptions;

        public PithLorvinoWindowInputBindingManager(
            InputBindingCollection inputBindings,
            TopMenu topMenu,
            ISchedulerHelper schedulerHelper)
        {
            this.inputBindings = inputBindings;
            this.topMenu = topMenu;

            this.alreadyDefinedInputBindings = inputBindings?.OfType<InputBinding>().Where(p => p != null).ToList() ?? new List<InputBinding>();
            this.keyBindingCommands = new ConcurrentDictionary<int, ICommand>();

            this.subscriptions = new List<IDisposable>
            {
                this.topMenu
                    .PitchMenuUpdatedStream
                    .Select(_ => GetMenuItemsWithShortcutKey(this.topMenu))
                    // A new or changed shortcut, or a count that differs from the bound ones (an item
                    // was removed), rebuilds the bindings.
                    .Where(menuItems => menuItems.Any(this.IsMenuItemCommandNotInTheKeyBindingCommands)
                        || menuItems.Count() + this.alreadyDefinedInputBindings.Count != this.inputBindings.Count)
                    .ObserveOn(schedulerHelper.UIScheduler)
                    .Subscribe(this.UpdateInputBindingsFromEditorDropDownItems)
            };
        }

        /// <summary>
        /// The query is lazy, so each enumeration, both in the filter and later in the rebuild,
        /// reads topMenu.Menus again; null items and items without a shortcut are skipped.
        /// </summary>
        private static IEnumerable<EditorDropDownItem> GetMenuItemsWithShortcutKey(TopMenu topMenu)
        {
            return topMenu.Menus.OfType<EditorDropDownMenu>()
                .SelectMany(menu => menu.Items)
                .Where(menuItem => menuItem?.ShortcutKey != null);
        }

        private bool IsMenuItemCommandNotInTheKeyBindingCommands(EditorDropDownItem menuItem)
        {
            var hashCodeForKeyEvent = GetHashCodeForKeyEvent(menuItem.ShortcutKey.Value, menuItem.ModifierKey);

            // True when no command is stored for the gesture, or when the stored command is a
            // different instance, since != on ICommand compares references.
            return !this.keyBindingCommands.TryGetValue(hashCodeForKeyEvent, out var value) || menuItem.Command != value;
        }

        private void UpdateInputBindingsFromEditorDropDownItems(IEnumerable<EditorDropDownItem> menuItems)
        {
            var newInputBindingFromTopMenu = menuItems.Select(menuItem =>
            {
                var keyGesture = new KeyGesture(menuItem.ShortcutKey.Value, menuItem.ModifierKey);
                return new KeyBinding(menuItem.Command, keyGesture);
            });

            // Both collections are cleared first, so shortcuts of removed menu items do not
            // survive the rebuild.
            this.inputBindings.Clear();
            this.keyBindingCommands.Clear();

            // Menu bindings come before the predefined ones, so if both use the same gesture, the
            // lookup keeps the menu command.
            foreach (var inputBinding in newInputBindingFromTopMenu.Concat<InputBinding>(alreadyDefinedInputBindings))
            {
                // Only key gestures with a command go into the lookup; every binding, mouse
                // gestures included, is still added to the window's collection.
                if (inputBinding.Gesture is KeyGesture keyGesture && inputBinding.Command != null)
                {
                    var hashCodeForKeyEvent = this.GetHashCodeForKeyEvent(keyGesture.Key, keyGesture.Modifiers);
                    this.AddKeyBindingCommand(hashCodeForKeyEvent, inputBinding.Command);
                }
                this.inputBindings.Add(inputBinding);
            }
        }

        /// <summary>
        /// TryAdd leaves an existing entry in place, so a second command for the same key code is
        /// dropped.
        /// </summary>
        public virtual void AddKeyBindingCommand(int hashCodeForKeyEvent, ICommand command)
        {
            this.keyBindingCommands.TryAdd(hashCodeForKeyEvent, command);
        }

        public int GetHashCodeForKeyEvent(Key key, ModifierKeys modifier)
        {
            // Key values stay below 10000, so each modifier set gets its own range; Control (2)
            // with key k gives 20000 + k, and Control+Shift (6) gives 60000 + k.
            return 10000 * (int)modifier + (int)key;
        }

        public bool HandleKeyDownFromPitchEditor(Key key, ModifierKeys modifier)
        {
            // True means the key is claimed as soon as a command is mapped, even if CanExecute
            // then rejects it.
            var hashCodeForKeyEvent = this.GetHashCodeForKeyEvent(key, modifier);
            if (this.keyBindingCommands.TryGetValue(hashCodeForKeyEvent, out var command))
            {
                // The command is run on the UI thread through Caliburn's Execute helper, whichever
                // thread the key press arrived on.
                Execute.OnUIThread(() =>
                {
                    if (command.CanExecute(null))
                        command.Execute(null);
                });

                return true;
            }

            return false;
        }

        public void Dispose()
        {
            // Stops later menu updates from rebuilding the bindings; bindings already in the
            // window's collection stay there.
            this.subscriptions.DisposeAll();
            this.subscriptions.Clear();
        }
    }
}
