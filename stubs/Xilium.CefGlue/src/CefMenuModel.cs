// Stand-in for Xilium.CefGlue's CefMenuModel (CEF is not served here): the items of a context menu that a handler may change.
using System.Collections.Generic;

namespace Xilium.CefGlue
{
    public sealed class CefMenuModel
    {
        private readonly List<KeyValuePair<int, string>> items = new List<KeyValuePair<int, string>>();

        public bool Clear()
        {
            items.Clear();
            return true;
        }
    }
}
