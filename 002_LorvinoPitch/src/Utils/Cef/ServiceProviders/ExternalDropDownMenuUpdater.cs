/*
 * Pushes drop-down menu definitions into the editor's top menu. UpdateExternalDropDownMenus queues
 * UpdateTopMenu on the UI thread with the given array.
 */
using System.Threading.Tasks;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Cef.Generated;
using Lorvino.Pitch.Utils.Interfaces;

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
  public class ExternalDropDownMenuUpdater : EditorServiceProviderBase, IExternalDropDownMenuUpdater
  {
    private readonly IPitchLorvinoWindowManager pitchLorvinoWindowManager;

    public ExternalDropDownMenuUpdater(IPitchLorvinoWindowManager pitchLorvinoWindowManager)
    {
      this.pitchLorvinoWindowManager = pitchLorvinoWindowManager;
    }

    public Task UpdateExternalDropDownMenus(DropDownMenu[] menus)
    {
      ExecuteOnUIThreadAsync(
        () =>
        {
          EditorViewModel.UpdateTopMenu(menus);
        });

      // The UI-thread call is not awaited, so this returned task does not track when the menu
      // update finishes.
      return DummyTask;
    }
  }
}
