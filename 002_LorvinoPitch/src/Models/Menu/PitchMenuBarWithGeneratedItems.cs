/*
 * Keeps a menu bar whose menus merge the locally held native menus with menus generated from
 * DropDownMenu arrays. UpdateGeneratedItems rebuilds the generated list and then merges again.
 * Adding or removing native entries subscribes to or releases their Position changes, and each
 * such change triggers a new merge. The merge walks both lists in Position order and folds entries
 * with the same Id into one, at the slot of the first. The result is applied to the exposed
 * collection by dropping stale Ids, updating kept menus in place and inserting new ones by
 * Position, so bound views get incremental changes and no full replacement.
 */
using Caliburn.Micro;
using NuGet;
using Lorvino.Pitch.Interfaces.Menu;
using Lorvino.Pitch.Utils.Cef.Generated;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Linq;

namespace Lorvino.Pitch.Models.Menu
{
    // ReSharper disable once InconsistentNaming
    public abstract class PitchMenuBarWithGeneratedItems : ViewModelBase, IPitchMenuBarWithGeneratedItems
    {
        /// <summary>
        /// Menus shown to views; only UpdateMenu changes it, so existing instances are kept and
        /// updated.
        /// </summary>
        private readonly ObservableCollection<IPitchMenu> menus;
        private readonly ObservableCollection<IPitchMenu> nativeMenus;
        /// <summary>
        /// Replaced as a whole on each UpdateGeneratedItems call; the merge always reads the latest
        /// list.
        /// </summary>
        private List<IPitchMenu> generatedMenus;
        /// <summary>
        /// One Position subscription per native entry that is an IPitchMenuItem, keyed by that
        /// entry so its removal can dispose it.
        /// </summary>
        private readonly Dictionary<IPitchMenuItem, IDisposable> menuItemPropertyChangedSubscriptions;
        private readonly List<IDisposable> subscriptions;
        private readonly ISchedulerHelper schedulerHelper;
        private readonly ITranslationManager translationManager;

        protected PitchMenuBarWithGeneratedItems(ISchedulerHelper schedulerHelper, ITranslationManager translationManager)
        {
            this.schedulerHelper = schedulerHelper;
            this.translationManager = translationManager;
            menus = new ObservableCollection<IPitchMenu>();
            nativeMenus = new ObservableCollection<IPitchMenu>();
            generatedMenus = new List<IPitchMenu>();
            menuItemPropertyChangedSubscriptions = new Dictionary<IPitchMenuItem, IDisposable>();
            // Watches NativeMenus for adds and removes; the handler runs on the UI scheduler.
            subscriptions = new List<IDisposable>()
            {
                Observable.FromEventPattern<NotifyCollectionChangedEventArgs>(nativeMenus, nameof(nativeMenus.CollectionChanged))
                    .ObserveOn(schedulerHelper.UIScheduler)
                    .Subscribe(eventPattern => HandleNativeMenusCollectionChanged(eventPattern.EventArgs))
            };
        }

        /// <summary>
        /// Each read makes a new read-only wrapper, but every wrapper views the same menus
        /// collection, so changes show through.
        /// </summary>
        public ReadOnlyObservableCollection<IPitchMenu> Menus => new ReadOnlyObservableCollection<IPitchMenu>(menus);

        /// <summary>
        /// Order matters: the generated list must be rebuilt before the merge reads it.
        /// </summary>
        public void UpdateGeneratedItems(DropDownMenu[] menus)
        {
            RebuildGeneratedMenus(menus);
            MergeGeneratedAndNativeItems();
        }

        /// <summary>
        /// Subclasses fill this; adds, removes and Position changes of menu-item entries cause a
        /// new merge, other changes to an entry do not.
        /// </summary>
        protected ObservableCollection<IPitchMenu> NativeMenus => nativeMenus;

        private void HandleNativeMenusCollectionChanged(NotifyCollectionChangedEventArgs eventArgs)
        {
            // Null-conditional access covers events with no NewItems or OldItems, such as a reset;
            // only entries that also implement IPitchMenuItem are tracked.
            var newMenuItems = eventArgs?.NewItems?.OfType<IPitchMenuItem>();
            if (newMenuItems != null)
            {
                SubscribeToPositionChanged(newMenuItems);
            }

            var oldMenuItems = eventArgs?.OldItems?.OfType<IPitchMenuItem>();
            if (oldMenuItems != null)
            {
                UnSubscribeToPositionChanged(oldMenuItems);
            }
        }

        private void UnSubscribeToPositionChanged(IEnumerable<IPitchMenuItem> menuItems)
        {
            foreach (var menuItem in menuItems)
            {
                // Entries that were never subscribed are skipped.
                if(menuItemPropertyChangedSubscriptions.TryGetValue(menuItem, out IDisposable subscription))
                {
                    subscription.Dispose();
                }   
            }
        }

        private void SubscribeToPositionChanged(IEnumerable<IPitchMenuItem> menuItems)
        {
            foreach (var menuItem in menuItems)
            {
                var subscription = menuItem
                    .OnPropertyChanges(x => x.Position)
                    .ObserveOn(schedulerHelper.UIScheduler)
                    .Subscribe(_ => HandleMenuItemPositionChanged());
                menuItemPropertyChangedSubscriptions.Add(menuItem, subscription);
            }
        }

        private void HandleMenuItemPositionChanged()
        {
            // A moved item can change the merge order, so the whole merge is redone.
            MergeGeneratedAndNativeItems();
        }

        private void MergeGeneratedAndNativeItems()
        {
            var mergedMenus = MergeCollection(this.nativeMenus.ToList(), generatedMenus, MergeMenus);
            UpdateMenu(mergedMenus);
        }

        private IPitchMenu MergeMenus(IPitchMenu menu, IPitchMenu otherMenu)
        {
            // Items of both menus merge the same way, and (x, y) => x keeps whichever item of an
            // Id was reached first, dropping the other.
            var mergedMenuItems = MergeCollection(menu.MenuItems.ToList(), otherMenu.MenuItems.ToList(),
                (x, y) => x);
            // menu is the entry already placed, so the merged menu takes its Id, header and
            // position: the one with the lower Position, or the generated one on a tie.
            return new PitchMenu(menu.Id, menu.Header, menu.Position, mergedMenuItems);
        }

        private List<T> MergeCollection<T>(IEnumerable<T> collection, IEnumerable<T> otherCollection, Func<T, T, T> mergeFunc)
            where T : IPitchMergeableItem
        {
            // The stack is filled in descending order, so Peek returns the lowest Position first.
            // For positions 0, 1, 2, popping gives 0, 1, 2, and the merged list comes out
            // ascending.
            var mergingCollection = new Stack<T>(collection.OrderBy(x => x.Position).Reverse());
            var otherMergingCollection = new Stack<T>(otherCollection.OrderBy(x => x.Position).Reverse());
            var mergedCollection = new List<T>();

            while (mergingCollection.Any() || otherMergingCollection.Any())
            {
                // Takes from the first collection only when its head Position is strictly lower;
                // on equal Positions the other collection wins. Example: first [A0, B2] and other
                // [C1, A3] pop in the order A0, C1, B2, A3.
                T itemToProcess = !otherMergingCollection.Any()
                    || (mergingCollection.Any() && mergingCollection.Peek().Position < otherMergingCollection.Peek().Position)
                    ? mergingCollection.Pop()
                    : otherMergingCollection.Pop();

                // An Id that is already placed is merged into one item at the same index, so the
                // result has unique Ids and keeps the earlier item's slot. In the example, A3
                // folds into A at index 0, giving [A, C, B].
                var itemToUpdate = mergedCollection.FirstOrDefault(x => x.Id == itemToProcess.Id);
                if (itemToUpdate != null)
                {
                    var index = mergedCollection.IndexOf(itemToUpdate);
                    mergedCollection.Remove(itemToUpdate);
                    var newItem = mergeFunc(itemToUpdate, itemToProcess);
                    mergedCollection.Insert(index, newItem);
                }
                else
                {
                    mergedCollection.Add(itemToProcess);
                }
            }

            return mergedCollection;
        }

        private void RebuildGeneratedMenus(DropDownMenu[] dropDownMenus)
        {
            // Positions are array indexes, so the first generated menu is at 0, the next at 1 and
            // so on.
            generatedMenus = dropDownMenus.Select((menu, i) => GenerateMenu(menu, i)).ToList();
        }

        private IPitchMenu GenerateMenu(DropDownMenu dropDownMenu, double position)
        {
            return new PitchMenu(dropDownMenu.desktopMenuBarId, dropDownMenu.text, position,
                dropDownMenu.items.Select((item, index) => GeneratedMenuItem(item, index, dropDownMenu.itemsDisabled)));
        }

        private IPitchMenuItem GeneratedMenuItem(DropDownItem dropDownItem, double position, bool? menuDisabled)
        {
            return new PitchMenuItem(dropDownItem.id, position, dropDownItem.text, IsDropdownItemEnabled(dropDownItem, menuDisabled),
                dropDownItem.shortcutChar, dropDownItem.isDivider == true, translationManager);
        }

        private bool IsDropdownItemEnabled(DropDownItem dropDownItem, bool? menuDisabled)
        {
            // Null flags count as false: an item is disabled only when it or its whole menu is
            // explicitly disabled.
            return dropDownItem.disabled != true && menuDisabled != true;
        }

        private void UpdateMenu(List<IPitchMenu> newMenus)
        {
            // Menus whose Id is absent from the merged result are removed first, so the lookups
            // below see only surviving menus.
            menus.RemoveAll(menu => !newMenus.Any(newMenu => newMenu.Id == menu.Id));

            foreach (var newMenu in newMenus)
            {
                CreateOrUpdateMenu(newMenu);
            }
        }

        private void CreateOrUpdateMenu(IPitchMenu newMenu)
        {
            // SingleOrDefault relies on Ids being unique in menus, which holds because merged
            // results have unique Ids and new menus are inserted only when missing.
            var menu = menus.SingleOrDefault(x => x.Id == newMenu.Id);
            if (menu == null)
            {
                InsertMenu(newMenu);
            }
            else
            {
                // Kept menus are updated in place and keep their index; only new menus are placed
                // by Position.
                menu.Update(newMenu);
            }
        }

        private void InsertMenu(IPitchMenu menuToInsert)
        {
            // A new menu goes before the first menu with a greater Position and after any with an
            // equal one; if none is greater it goes at the end. Example: with positions [0, 2],
            // inserting 1 gives index 1.
            var menuBeforePosition = menus.FirstOrDefault(menu => menu.Position > menuToInsert.Position);
            int indexToInsertAt = menuBeforePosition != null ? menus.IndexOf(menuBeforePosition) : menus.Count;
            menus.Insert(indexToInsertAt, menuToInsert);
        }

        public void Dispose()
        {
            // Releases the collection watcher and every per-item Position subscription.
            subscriptions.DisposeAll();
            menuItemPropertyChangedSubscriptions.Values.DisposeAll();
        }
    }
}
