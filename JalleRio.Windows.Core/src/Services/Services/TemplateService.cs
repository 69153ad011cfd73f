/*
 * Downloads the online template list as a JSON array and turns each element into a
 * TemplateWithJson that also keeps the element's raw JSON. Null signals failure, both when no
 * response arrives and when the JSON cannot be mapped to the model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Platform;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JalleRio.Windows.Services.Services
{
    /// <summary>
    /// Reads the online template list: a JSON array of templates, in the form the template store
    /// caches it, from the templates host beside the template files.
    /// </summary>
    public class TemplateService : ITemplateService
    {
        public const string TemplatesJsonUrl = "https://templates.example/templates.json";

        private readonly IFluentRequestFactory requestFactory;

        public TemplateService(IFluentRequestFactory requestFactory)
        {
            this.requestFactory = requestFactory;
        }

        public async Task<IEnumerable<TemplateWithJson>> DownloadTemplatesJson(CancellationToken cancellationToken)
        {
            var response = await requestFactory.Create(HttpMethod.Get, TemplatesJsonUrl).WithAuth().TrySendAsync(cancellationToken);
            // Parsing as a JArray first keeps each element's JSON, so it can be stored beside the
            // typed object.
            var list = response?.ReadJson<JArray>();
            if (list == null)
            {
                return null;
            }

            try
            {
                // ToList runs the mapping here, inside the try, so a JsonException from any
                // element is caught. A lazy Select would throw later, at the caller.
                return list.Select(item =>
                {
                    var template = item.ToObject<TemplateWithJson>();
                    template.OriginalJson = item;
                    return template;
                }).ToList();
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
