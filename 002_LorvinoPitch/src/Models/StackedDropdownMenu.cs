/*
 * Menu whose entries are pushed and removed by id, showing an optional placeholder entry whenever
 * it would otherwise be empty. A dictionary maps each id to its entry so that Remove can find it.
 * Every change notifies Items, because each read of Items builds a new wrapper.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lorvino.Pitch.Models
{
    public class StackedDropdownMenu : SimpleDropDownMenu
    {
        private readonly Dictionary<string, SimpleDropDownItem> menuItems = new Dictionary<string, SimpleDropDownItem>();
        private SimpleDropDownItem emptyMenuPlaceHolder;

        public StackedDropdownMenu() : base(string.Empty, new List<SimpleDropDownItem>())
        {
        }

        public StackedDropdownMenu(string header) : base(header, new List<SimpleDropDownItem>())
        {
            Text = header;
        }

        public SimpleDropDownItem EmptyMenuPlaceHolder
        {
            get { return emptyMenuPlaceHolder; }
            set
            {
                if (emptyMenuPlaceHolder == value)
                {
                    return;
                }
                emptyMenuPlaceHolder = value;
                NotifyOfPropertyChange(() => EmptyMenuPlaceHolder);
                if (!NativeMenuItems.Any() && EmptyMenuPlaceHolder != null)
                {
                    NativeMenuItems.Add(EmptyMenuPlaceHolder);
                    NotifyOfPropertyChange(() => Items);
                }
            }
        }

        public void Push(string id, SimpleDropDownItem menuItem, int startIndex = 0)
        {
            menuItems[id] = menuItem;
            // When there is one entry and a placeholder is set, that entry is taken to be the
            // placeholder. Removing it first keeps the placeholder from staying beside real
            // entries.
            if (NativeMenuItems.Count == 1 && EmptyMenuPlaceHolder != null)
            {
                NativeMenuItems.Remove(EmptyMenuPlaceHolder);
            }
            // A startIndex of 0 puts the newest entry on top. An index past the current count
            // throws.
            NativeMenuItems.Insert(startIndex, menuItem);
            NotifyOfPropertyChange(() => Items);
        }

        public void Remove(string id)
        {
            // An id that was never pushed, or was already removed, throws KeyNotFoundException
            // here.
            var menuItem = menuItems[id];
            menuItems.Remove(id);
            NativeMenuItems.Remove(menuItem);
            if (!NativeMenuItems.Any() && EmptyMenuPlaceHolder != null)
            {
                NativeMenuItems.Add(EmptyMenuPlaceHolder);
            }
            NotifyOfPropertyChange(() => Items);
        }
    }
}
