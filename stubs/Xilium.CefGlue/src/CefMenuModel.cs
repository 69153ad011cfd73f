// Stand-in for Xilium.CefGlue's CefMenuModel (CEF is not served here): the items of a context menu that a handler may change.
using System.Collections.Generic;
using System.Linq;

namespace Xilium.CefGlue
{
    public sealed class CefMenuModel
    {
        private readonly List<KeyValuePair<int, string>> items = new List<KeyValuePair<int, string>>();

        public int Count => items.Count;

        public bool Clear()
        {
            items.Clear();
            return true;
        }

        public bool AddItem(int commandId, string label)
        {
            items.Add(new KeyValuePair<int, string>(commandId, label));
            return true;
        }

        public bool AddSeparator() => AddItem(-1, string.Empty);

        public bool Remove(int commandId) => items.RemoveAll(i => i.Key == commandId) > 0;

        public int GetCommandIdAt(int index) => items[index].Key;

        public string GetLabel(int commandId) => items.FirstOrDefault(i => i.Key == commandId).Value;
    }
}
