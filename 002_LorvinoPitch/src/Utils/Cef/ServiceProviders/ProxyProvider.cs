/*
 * Forwards editor HTTP calls, each given as a method name and a relative path, to one fixed
 * service host through the forward service. Each reply is wrapped in a ProxyResponse for the
 * editor.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using Lorvino.Pitch.Utils.Cef.Generated;


namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
    public class ProxyProvider : EditorServiceProviderBase, ILorvinoComProxyProvider
    {
        private IForwardService forwardService;

        public ProxyProvider(IForwardService forwardService)
        {
            this.forwardService = forwardService;
        }

        public async Task<ProxyResponse> ProxyJsonWithAuth(string method, string relativeUrl, string data)
        {
            // The path is appended straight to the host name, so without a leading slash "api/x"
            // would run into the host name instead of starting its path.
            if(!relativeUrl.StartsWith("/"))
            {
                throw new Exception($"Lorvino.example relative url does not start with a slash: {relativeUrl}");
            }

            HttpMethod httpMethod = new HttpMethod(method);

            // A GET carries no body, so any data passed with it is dropped.
            if(httpMethod == HttpMethod.Get)
            {
                data = null;
            }

            ResponseWithStatusCode responseMessage = await this.forwardService.ForwardWithJsonDataAsync("https://lorvino.example"+relativeUrl, data, httpMethod);
            return new ProxyResponse(responseMessage);
        }

        public async Task<ProxyResponse> ProxyWithAuth(string method, string relativeUrl)
        {
            if(!relativeUrl.StartsWith("/"))
            {
                throw new Exception($"Lorvino.example relative url does not start with a slash: {relativeUrl}");
            }

            // Sends no body for any method; only the method and the path go out.
            var response = await this.forwardService.GetResponseAsync("https://lorvino.example" + relativeUrl, new HttpMethod(method));
            return new ProxyResponse(response);
        }
    }
}
