/*
 * Holds one menu's id, header, position and items, keeping the items in Position order, and merges
 * a newer menu into itself in place. Update copies the header and drops items whose ids the new
 * menu lacks. It then updates each matching item or inserts a new one at its position, so bound
 * views get individual changes instead of a new list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Caliburn.Micro;
using NuGet;
using Lorvino.Pitch.Interfaces.Menu;
using JalleRio.Windows.Core.ViewModels;

namespace Lorvino.Pitch.Models.Menu
{
    public class PitchMenu : ViewModelBase, IPitchMenu
    {
        /// <summary>
        /// The first parameter goes to Id and the second to Header.
        /// </summary>
        public PitchMenu(string id, string header, double position)
        {
            Id = id;
            this.header = header;
            Position = position;

            menuItems = new ObservableCollection<IPitchMenuItem>();
        }

        public PitchMenu(string id, string header, double position, IEnumerable<IPitchMenuItem> menuItems)
        {
            Id = id;
            this.header = header;
            Position = position;

            // Sorts the items by Position once; after that, InsertItem keeps the order. For
            // positions 2, 0, 1 the list becomes 0, 1, 2.
            this.menuItems = new ObservableCollection<IPitchMenuItem>(menuItems.OrderBy(m => m.Position));
        }

        public string Id { get; }

        private string header;
        public string Header
        {
            get { return header; }
            private set
            {
                if (header == value)
                    return;

                header = value;
                NotifyOfPropertyChange(() => Header);
            }
        }

        public double Position { get; }

        private readonly ObservableCollection<IPitchMenuItem> menuItems;
        /// <summary>
        /// Each read wraps the same list in a new read-only view, so callers see later changes but
        /// cannot edit them.
        /// </summary>
        public virtual ReadOnlyObservableCollection<IPitchMenuItem> MenuItems => new ReadOnlyObservableCollection<IPitchMenuItem>(menuItems);

        protected ObservableCollection<IPitchMenuItem> WritableMenuItems => menuItems;

        public void Update(IPitchMenu menu)
        {
            Header = menu.Header;
            
            // Drops each item whose id matches no incoming id, ignoring case. This runs before the
            // loop below updates or inserts the rest.
            menuItems.RemoveAll(menuItem => !menu.MenuItems.Any(newItem => string.Equals(newItem.Id, menuItem.Id, System.StringComparison.OrdinalIgnoreCase)));

            foreach (var item in menu.MenuItems)
                CreateOrUpdateMenuItem(item);
        }

        private void CreateOrUpdateMenuItem(IPitchMenuItem newItem)
        {
            // This match ignores case, as the removal above does, so an item that differs only by
            // case updates the old one.
            var menuItem = menuItems.SingleOrDefault(item => string.Equals(item.Id, newItem.Id, System.StringComparison.OrdinalIgnoreCase));
            // SingleOrDefault throws if two existing items share the id when case is ignored.
            if (menuItem == null)
                InsertItem(newItem);
            else
                menuItem.Update(newItem);
        }

        private void InsertItem(IPitchMenuItem itemToInsert)
        {
            // The new item goes before the first item with a strictly greater Position, or at the
            // end. For positions 0, 1, 1, 3, a new item at 1 lands at index 3.
            var followingItem = menuItems.FirstOrDefault(menuItem => menuItem.Position > itemToInsert.Position);
            var indexToInsert = followingItem != null ? menuItems.IndexOf(followingItem) : menuItems.Count;

            menuItems.Insert(indexToInsert, itemToInsert);
        }
    }
}
