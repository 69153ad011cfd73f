/*
 * An editor service that starts creating a new Lorvino through the injected creator.
 */
using System.Threading.Tasks;
using Lorvino.Pitch.Utils.Cef.Generated;
using JalleRio.Windows.Core.Interfaces.Lorvino;

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
    public class NewLorvinoLauncher : EditorServiceProviderBase, INewLorvinoLauncher
    {
        private INewLorvinoCreator newLorvinoCreator;

        public NewLorvinoLauncher(INewLorvinoCreator newLorvinoCreator)
        {
            this.newLorvinoCreator = newLorvinoCreator;
        }

        public async Task LaunchNewLorvino()
        {
            // The returned task completes when creation finishes and carries any exception that
            // creation throws.
            await newLorvinoCreator.CreateNewLorvinoAsync();
        }
    }
}
