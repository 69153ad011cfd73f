using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using Caliburn.Micro;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Cef.Generated;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.ViewModels;

namespace Lorvino.Pitch.Models
{
    /// <summary>
    /// Responsible for updating and managing the various top menu's of our app. Inherits from ViewModelBase to enable
    /// us to be able to change property bindings via the ReadOnlyObservableCollection.
    /// </summary>
    public class TopMenu : ViewModelBase
    {
        private readonly IPitchEditorViewModel editorViewModel;
        private readonly ITranslationManager translationManager;
        private readonly List<AdditionalPitchEditorMenuItem> additionalMenuItems;
        private readonly List<BindableDropDownMenuBase> additionalDropDownMenus;
   
        private readonly ObservableCollection<BindableDropDownMenuBase> nativeMenus;

        private readonly Subject<Unit> pitchMenuUpdatedSubject;

        public TopMenu(IPitchEditorViewModel editorViewModel, ITranslationManager translationManager, DropDownMenu[] initialMenus, List<AdditionalPitchEditorMenuItem> additionalMenuItems, List<BindableDropDownMenuBase> additionalDropDownMenus)
        {
            this.editorViewModel = editorViewModel;
            this.translationManager = translationManager;
            this.additionalMenuItems = additionalMenuItems;
            this.additionalDropDownMenus = additionalDropDownMenus;
        
            nativeMenus = new ObservableCollection<BindableDropDownMenuBase>();

            pitchMenuUpdatedSubject = new Subject<Unit>();

            UpdateMenus(initialMenus);
        }

        /// <summary>
        /// Contains the main menu items (File, Edit, Edit Tabs etc.) that are shown in the editor's menubar/toolbar and their sub menus.
        /// </summary>
        public virtual ReadOnlyObservableCollection<BindableDropDownMenuBase> Menus => new ReadOnlyObservableCollection<BindableDropDownMenuBase>(nativeMenus);

        public virtual IObservable<Unit> PitchMenuUpdatedStream => pitchMenuUpdatedSubject;

        public virtual void UpdateMenus(DropDownMenu[] newMenus)
        {
            // Additional items are spliced into the parents' item arrays before the menus are
            // matched, so new and updated editor menus already carry them.
            InsertAdditionalMenuItems(newMenus);

            //newMenus can be null when the document is reloaded (probably because of update-body message comes with no fullSvgBg property)
            if (newMenus != null)
            {
                // Additional drop-down menus are appended once and kept at the end of the bar;
                // editor menus are inserted in front of them.
                foreach (BindableDropDownMenuBase additionalDropDownMenu in additionalDropDownMenus)
                {
                    if (!nativeMenus.Contains(additionalDropDownMenu))
                    {
                        nativeMenus.Add(additionalDropDownMenu);
                    }
                }


                var editorMenus = nativeMenus.OfType<EditorDropDownMenu>().ToList();
                // iterate over the new menu collection which go through update (add/remove/update)
                foreach (DropDownMenu menu in newMenus)
                {
                    // Menus are matched by visible text, so two incoming menus with the same text
                    // would make SingleOrDefault throw, and a renamed menu is rebuilt rather than
                    // updated.
                    var editorMenu = editorMenus.SingleOrDefault(t => t.Text == menu.text);
                    if (editorMenu == null)
                    {
                        editorMenu = new EditorDropDownMenu(menu, editorViewModel);

                        // With every additional menu at the tail, this index is the slot just
                        // before the first of them; for example, with 5 entries and 2 additional
                        // menus, the new menu goes to index 3.
                        int indexToInsert = nativeMenus.Count - additionalDropDownMenus.Count;

                        nativeMenus.Insert(indexToInsert, editorMenu);
                    }
                    else
                    {
                        editorMenu.UpdateItems(menu);
                    }
                }

                // remove all menus which are not in the updated menu list
                foreach (var removableMenu in editorMenus.Where(t => !newMenus.Any(w => w.text == t.Text)).ToArray())
                {
                    nativeMenus.Remove(removableMenu);
                }
            }
            else
            {
                // A null menu array clears everything, including the additional drop-down menus,
                // which are added back on the next non-null update.
                nativeMenus.Clear();
            }

            // Subscribers are notified after every call, including the null case.
            pitchMenuUpdatedSubject.OnNext(Unit.Default);
        }

        private void InsertAdditionalMenuItems(DropDownMenu[] newMenus)
        {
            if (newMenus == null)
                return;

            foreach (var additionalMenuItem in additionalMenuItems)
            {
                // Parents are matched on desktopMenuBarId ignoring case; items whose parent is
                // absent are skipped for this update.
                DropDownMenu parent = newMenus.FirstOrDefault(p => string.Equals(p.desktopMenuBarId, additionalMenuItem.ParentMenuBarId, StringComparison.OrdinalIgnoreCase));

                if (parent != null)
                {
                    var newMenuItem = new DropDownItem
                    {
                        disabled = !additionalMenuItem.IsEnabled,
                        id = additionalMenuItem.MenuItemId,
                        isDivider = false,
                        text = additionalMenuItem.TranslatedText
                    };

                    //Get updated menuitems from core
                    List<DropDownItem> itemList = parent.items != null ? parent.items.ToList() : new List<DropDownItem>();

                    // A fresh array is written back into parent.items each time, so calling this
                    // again with the same DropDownMenu objects inserts the items again.
                    IEnumerable<DropDownItem> addables = additionalMenuItem.CreateDropDownItems();

                    //Add subitems to sublist of parent
                    itemList.InsertRange(additionalMenuItem.Position == Enums.PitchAdditionalMenuItemPosition.Top ? 0 : itemList.Count, addables);

                    // Save them back to the parent
                    parent.items = itemList.ToArray();
                }
            }
        }

        /// <summary>
        /// Updates (enables/disables) the additional toolbar items if needed. 
        /// </summary>
        /// <param name="stateSetters">menu id and new state what will be set</param>
        public virtual void UpdateAdditionalMenuItemState(IEnumerable <TopMenuAdditionalItemStateSetter> stateSetters)
        {
            // The loop runs on the UI thread because it changes bound menu item state.
            Execute.OnUIThread(() =>
            {
                foreach (var item in stateSetters)
                {
                    // Saving the state on the additional item keeps it for the next UpdateMenus,
                    // which rebuilds items from IsEnabled.
                    var additionalMenuItem = additionalMenuItems.SingleOrDefault(t =>
                        t.ParentMenuBarId == item.DesktopMenuId && t.MenuItemId == item.MenuItemId);
                    if (additionalMenuItem != null)
                    {
                        additionalMenuItem.IsEnabled = item.IsEnabled;
                    }
                    // Unlike the case-insensitive lookup used when inserting, these id comparisons
                    // are case-sensitive.
                    var parentMenu = nativeMenus.OfType<EditorDropDownMenu>().SingleOrDefault(t => t.DesktopMenuBarId == item.DesktopMenuId);
                    var menu = parentMenu?.Items.SingleOrDefault(t => t.Id == item.MenuItemId);
                    if (menu != null)
                    {
                        menu.Disabled = !item.IsEnabled;
                    }
                }
            });
        }
    }

    /// <summary>
    /// Helper class to transfer required info for drop down menu item state setting(enabled or disabled)
    /// </summary>
    public class TopMenuAdditionalItemStateSetter
    {
        /// <summary>
        /// Values are fixed at construction.
        /// </summary>
        public string DesktopMenuId { get; private set; }
        public string MenuItemId { get; private set; }
        public bool IsEnabled { get; private set; }
        public TopMenuAdditionalItemStateSetter(string desktopMenuId, string menuItemId, bool enabled)
        {
            DesktopMenuId = desktopMenuId;
            MenuItemId = menuItemId;
            IsEnabled = enabled;
        }
    }
}
