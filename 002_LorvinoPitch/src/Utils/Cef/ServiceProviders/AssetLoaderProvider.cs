/*
 * An editor service that loads assets for the page: media through the Lorvino media loader, and
 * remote URLs through the forward service without authentication.
 */
#region

using System.Threading.Tasks;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Cef.Generated;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;

#endregion

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
    public class AssetLoaderProvider : EditorServiceProviderBase, IAssetLoaderProvider
    {
        private readonly ILorvinoMediaLoader lorvinoMediaLoader;
        private readonly IForwardService forwardService;

        public AssetLoaderProvider(ILorvinoMediaLoader lorvinoMediaLoader, IForwardService forwardService)
        {
            this.lorvinoMediaLoader = lorvinoMediaLoader;
            this.forwardService = forwardService;
        }

        public override LorvinoDescriptor LorvinoDescriptor
        {
            get { return base.LorvinoDescriptor; }
            set
            {
                // The media loader is given the new descriptor on every set, so both hold the same
                // Lorvino.
                base.LorvinoDescriptor = value;
                lorvinoMediaLoader.SetLorvinoDescriptor(value);
            }
        }

        public async Task<byte[]> LoadBinaryAsset(string uri)
        {
            // Null or empty URIs return a null array without calling the loader.
            if (string.IsNullOrEmpty(uri))
            {
                return null;
            }
            
            return await lorvinoMediaLoader.LoadMediaAsset(uri);
        }

        public async Task<ResponseWithStatusCode> LoadRemoteResource(string url)
        {
            // Null or empty input yields a null response rather than a request.
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            if (url.StartsWith("//"))
            {
                url = $"https:{url}";
            }

            return await forwardService.GetResponseWithoutAuthAsync(url);
        }

    }

}
