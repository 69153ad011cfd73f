/*
 * Describes one extra item for a parent menu of the pitch editor and turns it into the drop-down
 * entries that menu shows. The constructor stores the parent id as the enum's description string
 * and keeps the click callback, which PerformActionAsync later awaits. CreateDropDownItems wraps
 * the item in optional divider entries, chosen by the SeparatorPosition flags.
 */
using System;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Utils;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Cef.Generated;
using System.Collections.Generic;
using Lorvino.Pitch.Models.Enums;

namespace Lorvino.Pitch.Models
{
    public class AdditionalPitchEditorMenuItem
    {
        /// <summary>
        /// PerformActionAsync awaits this callback as is, so any exception it throws reaches that
        /// caller.
        /// </summary>
        private readonly Func<Task> onClickAction;

        public AdditionalPitchEditorMenuItem(PitchEditorExtendableMenuBarIds parentMenuBarId, string menuItemId, string translatedText, Func<Task> onClickAction)
        {
            ParentMenuBarId = parentMenuBarId.Description();
            MenuItemId = menuItemId;
            TranslatedText = translatedText;
            this.onClickAction = onClickAction;
        }

        public bool IsEnabled { get; set; } = true;
        public string ParentMenuBarId { get; }
        public string MenuItemId { get; }
        public string TranslatedText { get; }
        public PitchMenuItemSeparatorPosition SeparatorPosition { get; set; }
        public PitchAdditionalMenuItemPosition Position { get; set; }

        public async Task PerformActionAsync()
        {
            await onClickAction();
        }

        internal IEnumerable<DropDownItem> CreateDropDownItems()
        {
            List<DropDownItem> items = new List<DropDownItem>();
            // SeparatorPosition is tested as flags. With both Before and After set, the result is
            // divider, item, divider. With neither set, it is the item alone.
            if (SeparatorPosition.HasFlag(PitchMenuItemSeparatorPosition.Before))
            {
                items.Add(new DropDownItem { isDivider = true });
            }
            items.Add(ToDropDownItem());
            if (SeparatorPosition.HasFlag(PitchMenuItemSeparatorPosition.After))
            {
                items.Add(new DropDownItem { isDivider = true });
            }
            return items;
        }

        private DropDownItem ToDropDownItem()
        {
            return new DropDownItem
            {
                disabled = !IsEnabled,
                id = MenuItemId,
                isDivider = false,
                text = TranslatedText
            };
        }
    }
}
