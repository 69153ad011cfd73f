/*
 * Opens an external presenter view, with lorvinoOid optional and null by default, or switches its
 * screen.
 */
using System.Threading.Tasks;
using Lorvino.Pitch.Utils.Interfaces;

namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public interface IPresenterViewProvider : IEditorServiceProviderBase
    {
        Task LaunchExternalPresenterView(string lorvinoOid = null);
        Task SwitchPresenterViewScreen();
    }
}
