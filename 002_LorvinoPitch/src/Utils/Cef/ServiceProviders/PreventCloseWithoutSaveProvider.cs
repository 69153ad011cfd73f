/*
 * Records the editor's unsaved-changes flag on the current descriptor's state.
 */
using System.Threading.Tasks;
using Lorvino.Pitch.Utils.Cef.Generated;
using Lorvino.Pitch.Utils.Interfaces;

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
  public class PreventCloseWithoutSaveProvider : EditorServiceProviderBase,
    IPreventCloseWithoutSaveProvider
  {
    #region Implementation of IPreventCloseWithoutSaveProvider

    public Task SetHasUnsavedChanges(bool value)
    {
      // One flag drives both save markers: true marks both XML and preview as needing a save, and
      // false clears both.
      LorvinoDescriptor.LorvinoState.XmlSaveNeeded = value;
      LorvinoDescriptor.LorvinoState.PreviewSaveNeeded = value;

      return DummyTask;
    }

    #endregion
  }
}
