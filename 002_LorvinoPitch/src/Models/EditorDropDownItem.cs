/*
 * Menu entry built from an editor-supplied DropDownItem and refreshed in place by Update. The
 * constructor picks a command that either sends a key press or reports the item id, then copies
 * the item's fields. The command must exist first, because the Id and Disabled setters write
 * through to it. Update also resolves the item's shortcut into a WPF Key, a modifier and display
 * text.
 */
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils;
using Lorvino.Pitch.Utils.Cef.Generated;
using JalleRio.Windows.Core.Interfaces.Platform;
using System.Windows.Input;

namespace Lorvino.Pitch.Models
{
    public class EditorDropDownItem : BindableDropDownItem<IDropDownItemCommand>
    {
        private readonly IPitchEditorViewModel editorViewModel;
        private string id;

        public EditorDropDownItem(DropDownItem item, IPitchEditorViewModel editorViewModel, bool disabled)
        {
            this.editorViewModel = editorViewModel;
            // Only an explicit true for sendKeyPressOnClick chooses the key-press command; false
            // and null both choose the plain one.
            Command = item.sendKeyPressOnClick == true
                          ? new SendKeyPressDropDownItemCommand(item.id, editorViewModel, item.shortcutChar)
                          : new DropDownItemCommand(item.id, editorViewModel);
            Update(item, disabled);
        }

        public string Id
        {
            get { return id; }
            private set
            {
                if (id == value)
                {
                    return;
                }
                id = value;
                // Keeps the command reporting the current item id when an existing entry is reused
                // for a different item.
                Command.MenuItemId = value;
                NotifyOfPropertyChange(() => Id);
            }
        }

        public override bool Disabled
        {
            get { return base.Disabled; }
            set
            {
                // This is written on every set, even when the base setter skips an unchanged
                // value.
                Command.IsDisabled = value;
                base.Disabled = value;
            }
        }

        public Key? ShortcutKey { get; private set; }

        public ModifierKeys ModifierKey { get; set; }

        public void Update(DropDownItem item, bool disabled)
        {
            // A non-blank Windows-specific key wins over shortcutChar. Either one is upper-cased,
            // so a shortcutChar of "s" becomes "S".
            var menuItemShortChar = string.IsNullOrWhiteSpace(item.shortcutWin?.key) ? item.shortcutChar?.ToUpperInvariant() : item.shortcutWin.key.ToUpperInvariant();
            InitializeShortcutKeyAndModifiers(menuItemShortChar);

            Id = item.id;
            Hidden = false;
            IsDivider = item.isDivider == true;
            Text = item.text ?? string.Empty;
            // The entry is disabled when either the whole menu or the item itself is disabled.
            this.Disabled = disabled || item.disabled == true;
        }

        private void InitializeShortcutKeyAndModifiers(string shortcutCharToUse)
        {
            if (!string.IsNullOrWhiteSpace(shortcutCharToUse))
            {
                Key parsedKey;
                // Parsing is case-insensitive; a name that is not a Key value clears any earlier
                // shortcut. A digit names its digit key (D0-D9), not a numeric Key value.
                var keyName = shortcutCharToUse.Length == 1 && char.IsDigit(shortcutCharToUse[0]) ? "D" + shortcutCharToUse : shortcutCharToUse;
                var keyParsed = System.Enum.TryParse(keyName, true, out parsedKey);
                if (keyParsed)
                {
                    ShortcutKey = parsedKey;

                    // F1-F12 are used without modifier keys, every other key with CTRL
                    var canUseInputBinding = parsedKey >= Key.F1 && parsedKey <= Key.F12;

                    ModifierKey = canUseInputBinding ? ModifierKeys.None : ModifierKeys.Control;
                    // For example, "S" parses to Key.S with Control, and its text comes from the
                    // editor view model. "F5" gives Key.F5, no modifier and the text "F5".
                    ShortcutText = canUseInputBinding ? shortcutCharToUse : editorViewModel.GetShortcutText(shortcutCharToUse);
                }
                else
                {
                    SetShortcutKeyAndModifierKeyToDefault();
                }
            }
            else
            {
                SetShortcutKeyAndModifierKeyToDefault();
            }
        }

        private void SetShortcutKeyAndModifierKeyToDefault()
        {
            ModifierKey = ModifierKeys.None;
            ShortcutKey = default(Key?);
            ShortcutText = null;
        }
    }
}
