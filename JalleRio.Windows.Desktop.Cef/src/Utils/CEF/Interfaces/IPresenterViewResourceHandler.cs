/*
 * Names the presenter view's resource handler; it adds no members to ICefResourceHandler.
 */
namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    public interface IPresenterViewResourceHandler : ICefResourceHandler
    {
    }
}
