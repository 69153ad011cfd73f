/*
 * Relays meeting events from the editor. A username change refreshes the authenticated user name,
 * and the remote-session flag is stored on the descriptor's state.
 */
using System.Threading.Tasks;
using Lorvino.Pitch.Utils.Cef.Generated;
using Lorvino.Pitch.Utils.Interfaces;
using JalleRio.Windows.Common.Core.Interfaces;

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
  public class MeetingProvider : EditorServiceProviderBase, IMeetingProvider
  {
    private IUserAuthenticator userAuthenticator;

    public MeetingProvider(IUserAuthenticator userAuthenticator)
    {
      this.userAuthenticator = userAuthenticator;
    }

    public async Task HandleUsernameChanged(string username)
    {
      // The passed username is not used; the authenticator refreshes the name itself.
      await userAuthenticator.RefreshUserNameAsync();
    }

    public Task SetIsRemoteSessionOngoing(bool value)
    {
      LorvinoDescriptor.LorvinoState.IsRemoteSessionOngoing = value;
      return DummyTask;
    }
  }
}
