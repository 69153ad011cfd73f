/*
 * Camera and playback commands: fly to an object or to the overview, go to a step and action
 * index, set a video's VideoState and position, or move the camera by center, size and rotation.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Interfaces;
using Newtonsoft.Json;

namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public interface INavigationProvider : IEditorServiceProviderBase
    {
        Task FlyToObject(string objectId);
        Task FlyToOverview();
        Task GoToPath(int stepIndex, int actionIndex);
        Task GoToVideo(string objectId, VideoState state, float position);
        Task MoveCamera(float centerX, float centerY, float width, float height, float rotation);
    }
}
