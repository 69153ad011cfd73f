/*
 * Holds one menu entry's display state (header, enabled, visible, divider and a keyboard shortcut)
 * and raises change notifications only when a value really changes. Id and Position are fixed at
 * construction. Update copies every other displayed value from another item, which is how a merged
 * menu refreshes an entry it already shows. The shortcut can be built from a single-character
 * string, and its display text is derived from the key and modifier on each read.
 */
using Lorvino.Pitch.Interfaces.Menu;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.ViewModels;
using System.Windows.Input;

namespace Lorvino.Pitch.Models.Menu
{
    public class PitchMenuItem : ViewModelBase, IPitchMenuItem
    {
        /// <summary>
        /// Header, enabled state and divider are stored directly without notifications; the
        /// shortcut goes through the notifying setters.
        /// </summary>
        public PitchMenuItem(string id, double position, string header, bool isEnabled,
            string shortcutChar, bool isDivider, ITranslationManager translationManager)
        {
            Id = id;
            Position = position;
            this.header = header;
            this.isEnabled = isEnabled;
            IsDivider = isDivider;
            this.translationManager = translationManager;
            SetSortcutFromChar(shortcutChar);
        }
        /// <summary>
        /// Leaves the header null, the item enabled and visible, not a divider and with no
        /// shortcut; subclasses set the rest.
        /// </summary>
        public PitchMenuItem(string id, double position, ITranslationManager translationManager)
        {
            Id = id;
            Position = position;
            this.translationManager = translationManager;
        }

        public string Id { get; }
        /// <summary>
        /// Read by the menu bar merge to order entries; it never changes after construction.
        /// </summary>
        public double Position { get; }

        private string header;
        public virtual string Header
        {
            get => header;
            private set
            {
                if (header == value)
                {
                    return;
                }
                header = value;
                NotifyOfPropertyChange(nameof(Header));
            }
        }

        private bool isEnabled = true;
        public bool IsEnabled
        {
            get => isEnabled;
            protected set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                NotifyOfPropertyChange(nameof(IsEnabled));
            }
        }

        private bool isVisible = true;
        public bool IsVisible
        {
            get => isVisible;
            protected set
            {
                if (isVisible == value)
                {
                    return;
                }
                isVisible = value;
                NotifyOfPropertyChange(nameof(IsVisible));
            }
        }

        private bool isDivider;
        public bool IsDivider
        {
            get => isDivider;
            private set
            {
                if (isDivider == value)
                {
                    return;
                }
                isDivider = value;
                NotifyOfPropertyChange(nameof(IsDivider));
            }
        }

        /// <summary>
        /// The base item has no command; items that act override this.
        /// </summary>
        public virtual ICommand Command { get; }

        private readonly ITranslationManager translationManager;
        private Key? shortcutKey;
        private ModifierKeys modifierKey;

        public Key? ShortcutKey
        {
            get => shortcutKey;
            protected set
            {
                if (shortcutKey == value)
                {
                    return;
                }
                // The key feeds ShortCutText, so a change raises both notifications.
                shortcutKey = value;
                NotifyOfPropertyChange(nameof(ShortcutKey));
                NotifyOfPropertyChange(nameof(ShortCutText));
            }
        }
        public ModifierKeys ModifierKey
        {
            get => modifierKey;
            protected set
            {
                if (modifierKey == value)
                {
                    return;
                }
                modifierKey = value;
                NotifyOfPropertyChange(nameof(ModifierKey));
                NotifyOfPropertyChange(nameof(ShortCutText));
            }
        }
        public string ShortCutText => GetShortCutText();

        /// <summary>
        /// Copies all shown state except Id, Position and Command; each setter raises a
        /// notification only if the value differs.
        /// </summary>
        public void Update(IPitchMenuItem newItem)
        {
            Header = newItem.Header;
            IsEnabled = newItem.IsEnabled;
            IsVisible = newItem.IsVisible;
            IsDivider = newItem.IsDivider;
            ShortcutKey = newItem.ShortcutKey;
            ModifierKey = newItem.ModifierKey;
        }

        private string GetShortCutText()
        {
            if (ShortcutKey == null)
            {
                return null;
            }
            // With Control the prefix is the translated ControlKeyText, any other modifier uses
            // its enum name, and None leaves it empty. Example: Key.F5 with None gives "+F5".
            var modifierText = string.Empty;
            if (ModifierKey == ModifierKeys.Control)
            {
                modifierText = $"{translationManager.GetTranslation("ControlKeyText")}";
            }
            else if (ModifierKey != ModifierKeys.None)
            {
                modifierText = $"{ModifierKey}";
            }

            return $"{modifierText}+{ShortcutKey}";
        }

        private void SetSortcutFromChar(string shortcutCharToUse)
        {
            // A digit names its digit key (D0-D9), not a numeric Key value.
            var keyName = shortcutCharToUse?.Length == 1 && char.IsDigit(shortcutCharToUse[0]) ? "D" + shortcutCharToUse : shortcutCharToUse;
            // Parsing ignores case, so "n" gives Key.N; text that does not name a Key leaves the
            // shortcut unset.
            if (!string.IsNullOrWhiteSpace(keyName) && Key.TryParse(keyName, true, out Key result))
            {
                ShortcutKey = result;
                // F1 to F12 work alone and every other key gets Control. Example: "5" becomes D5
                // with Control, and "F5" stays F5 with no modifier.
                var isFunctionKey = result >= Key.F1 && result <= Key.F12;
                ModifierKey = isFunctionKey
                    ? ModifierKeys.None
                    : ModifierKeys.Control;
            }
        }
    }
}
