/*
 * Opens the presenter view or switches its screen for the editor by queuing the work on the UI
 * thread.
 */
using System.Threading.Tasks;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Cef.Generated;

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
    public class PresenterViewProvider : EditorServiceProviderBase, IPresenterViewProvider
    {
        private readonly IPitchViewManager pitchViewManager;

        public PresenterViewProvider(IPitchViewManager pitchViewManager)
        {
            this.pitchViewManager = pitchViewManager;
        }

        public Task LaunchExternalPresenterView(string lorvinoOid)
        {
            // Opens the presenter view model held by the editor view model, and returns before the
            // view opens.
            ExecuteOnUIThreadAsync(OpenPresenterView);
            return DummyTask;
        }

        public Task SwitchPresenterViewScreen()
        {
            ExecuteOnUIThreadAsync(SwitchScreen);
            return DummyTask;
        }

        public void OpenPresenterView()
        {
            pitchViewManager.OpenPresenterView(EditorViewModel.PresenterViewModel);
        }

        public void SwitchScreen()
        {
            // Hands the whole editor view model, not only its presenter model, to the view
            // manager.
            pitchViewManager.SwitchPresenterViewScreens(EditorViewModel);
        }
    }
}
