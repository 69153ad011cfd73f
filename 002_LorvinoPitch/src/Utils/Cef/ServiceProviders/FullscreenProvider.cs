/*
 * Restores the editor window when the editor reports leaving fullscreen, using the window ID from
 * EditorViewModel.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Core.Interfaces.Platform;
using Lorvino.Pitch.Utils.Cef.Generated;
using Lorvino.Pitch.Utils.Interfaces;

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
  public class FullscreenProvider : EditorServiceProviderBase, IFullscreenProvider
  {
    private readonly IViewManager viewManager;

    public FullscreenProvider(IViewManager viewManager)
    {
      this.viewManager = viewManager;
    }

    public Task OnFullscreenChange(bool isFullscreen)
    {
      // Entering fullscreen (true) does nothing here; only false queues the restore on the UI
      // thread.
      if (!isFullscreen)
      {
        ExecuteOnUIThreadAsync(
          () =>
          {
            viewManager.RestoreLorvinoEditorWindow(EditorViewModel.WindowId);
          });
      }

      return DummyTask;
    }
  }
}
