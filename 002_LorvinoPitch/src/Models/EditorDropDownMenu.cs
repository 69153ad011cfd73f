/*
 * Menu whose entries mirror an editor-supplied DropDownMenu and are matched up by position on each
 * UpdateItems call.
 */
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Cef.Generated;
using System.Collections.ObjectModel;

namespace Lorvino.Pitch.Models
{
    public class EditorDropDownMenu : BindableDropDownMenu<EditorDropDownItem>
    {
        private IPitchEditorViewModel editorViewModel;
        public string DesktopMenuBarId { get; }

        public EditorDropDownMenu(DropDownMenu menu, IPitchEditorViewModel editorViewModel)
        {
            this.editorViewModel = editorViewModel;
            Text = menu.text;
            DesktopMenuBarId = menu.desktopMenuBarId;
            NativeMenuItems = new ObservableCollection<EditorDropDownItem>();

            UpdateItems(menu);
        }

        /// <summary>
        /// Existing entries are reused by index and updated, new ones are appended, and any surplus
        /// is trimmed from the end, so bound entry objects survive a refresh. For example, five
        /// current entries and three incoming items update the first three and remove the last two.
        /// A null items array clears the menu, and a null itemsDisabled counts as false.
        /// </summary>
        public void UpdateItems(DropDownMenu menu)
        {
            if (menu.items != null)
            {
                var disabled = menu.itemsDisabled ?? false;
                for (var i = 0; i < menu.items.Length; i++)
                {
                    var item = menu.items[i];

                    if (i < NativeMenuItems.Count)
                    {
                        var menuItem = NativeMenuItems[i];
                        menuItem.Update(item, disabled);
                    }
                    else
                    {
                        NativeMenuItems.Add(new EditorDropDownItem(item, editorViewModel, disabled));
                    }
                }

                while (NativeMenuItems.Count > menu.items.Length)
                {
                    NativeMenuItems.RemoveAt(NativeMenuItems.Count - 1);
                }
            }
            else
            {
                NativeMenuItems.Clear();
            }
        }
    }
}
