// Stand-in for Xilium.CefGlue's CefPopupFeatures (CEF is not served here): the window features a page asks for its popup.
namespace Xilium.CefGlue
{
    public sealed class CefPopupFeatures
    {
        public int? X { get; set; }
        public int? Y { get; set; }
        public int? Width { get; set; }
        public int? Height { get; set; }
    }
}
