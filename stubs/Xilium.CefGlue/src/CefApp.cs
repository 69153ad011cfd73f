// Stand-in for Xilium.CefGlue's CefApp (CEF is not served here): the per-process application object.
namespace Xilium.CefGlue
{
    public abstract class CefApp
    {
    }
}
