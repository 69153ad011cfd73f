// Stand-in for Xilium.CefGlue's CefPostData (CEF is not served here): the body of a request as a list of elements.
using System.Collections.Generic;

namespace Xilium.CefGlue
{
    public sealed class CefPostData
    {
        private readonly List<CefPostDataElement> elements = new List<CefPostDataElement>();

        public CefPostDataElement[] GetElements() => elements.ToArray();

        public bool Add(CefPostDataElement element)
        {
            if (element == null) return false;
            elements.Add(element);
            return true;
        }
    }
}
