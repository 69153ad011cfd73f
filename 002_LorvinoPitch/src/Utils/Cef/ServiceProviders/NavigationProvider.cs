/*
 * Turns navigation calls from the page into Bluetooth navigation commands on the editor view
 * model; every method returns DummyTask without waiting.
 */
#region

using System.Threading.Tasks;
using Lorvino.Bluetooth.Base.Model.NavigationCommands;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Cef.Generated;

#endregion

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
    public class NavigationProvider : EditorServiceProviderBase, INavigationProvider
    {
        /// <summary>
        /// No command is sent for fly-to-object or go-to-video; both complete with no effect.
        /// </summary>
        public Task FlyToObject(string objectId)
        {
            return DummyTask;
        }

        public Task FlyToOverview()
        {
            EditorViewModel.Navigate(new FlyToOverviewCommand());
            return DummyTask;
        }

        public Task GoToPath(int stepIndex, int actionIndex)
        {
            EditorViewModel.Navigate(new GoToPathCommand(stepIndex, actionIndex));
            return DummyTask;
        }

        public Task GoToVideo(string objectId, VideoState state, float position)
        {
            return DummyTask;
        }

        public Task MoveCamera(float centerX, float centerY, float width, float height, float rotation)
        {
            // Camera values pass through unchanged, with no range or unit conversion applied here.
            EditorViewModel.Navigate(new MoveCameraCommand(centerX, centerY, width, height, rotation));
            return DummyTask;
        }
    }
}
