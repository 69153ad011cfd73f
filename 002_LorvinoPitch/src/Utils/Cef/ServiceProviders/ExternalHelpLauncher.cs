/*
 * Serves the editor's help request by asking the URI navigator to open the learn center with the
 * Help medium. It then returns an already-completed task, whatever the navigation outcome.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Models.Enums;
using Lorvino.Pitch.Utils.Cef.Generated;


namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
    public class ExternalHelpLauncher : EditorServiceProviderBase, IExternalHelpLauncher
    {
        private readonly IUriNavigator uriNavigator;

        public ExternalHelpLauncher(IUriNavigator uriNavigator)
        {
            this.uriNavigator = uriNavigator;
        }

        public Task LaunchExternalHelp()
        {
            uriNavigator.TryNavigateToPitchLearnCenter(UriMediumEnum.Help);
            return DummyTask;
        }
    }
}
