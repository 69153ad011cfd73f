/*
 * Answers browser requests from an ordered list of URL mappings that the subclass builds once, on
 * first use. IsProcessingRequest and GetResponseAsync run the same search, so a request that
 * passes the check is answered by the same mapping. The descriptor is only stored here for
 * subclasses, and the protected helpers let subclass and mapping code read a URL's query and a
 * request body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling
{
    /// <summary>
    /// A resource handler whose URL mappings pick the answer: the first mapping (in order) that matches
    /// the URL answers the request.
    /// </summary>
    public abstract class BaseResourceLoaderWithUrlMapping : IResourceHandler, IDisposable
    {
        private readonly ICefRequestResponseFactory cefRequestResponseFactory;
        private readonly Lazy<UrlMappingBase[]> urlMappings;

        protected BaseResourceLoaderWithUrlMapping(ICefRequestResponseFactory cefRequestResponseFactory)
        {
            this.cefRequestResponseFactory = cefRequestResponseFactory;
            // Lazy keeps the abstract CreateOrderedUrlMappings out of the base constructor, so it
            // runs on the first lookup, after the subclass's own fields are set, and only once.
            urlMappings = new Lazy<UrlMappingBase[]>(CreateOrderedUrlMappings);
        }

        protected LorvinoDescriptor LorvinoDescriptor { get; private set; }

        protected abstract UrlMappingBase[] CreateOrderedUrlMappings();

        public virtual void SetLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor)
        {
            LorvinoDescriptor = lorvinoDescriptor;
        }

        /// <summary>
        /// By default every URL this loader maps is answered locally.
        /// </summary>
        public virtual bool IsUrlValidForOnlineOperation(string url)
        {
            return false;
        }

        public bool IsProcessingRequest(CefRequest request)
        {
            return FindUrlMapping(request.Url) != null;
        }

        public Task<CefRequestResponse> GetResponseAsync(CefRequest request)
        {
            var urlMapping = FindUrlMapping(request.Url);
            if (urlMapping == null)
            {
                // A URL that no mapping matches still gets a completed task, holding an empty 404,
                // so callers never receive null here.
                return Task.FromResult(new byte[0].ToResponse(new CefRequestResponseDetails { StatusCode = HttpStatusCode.NotFound }));
            }

            // The mapping builds its own response and is handed the factory for it.
            return urlMapping.GetResponseAsync(request, cefRequestResponseFactory);
        }

        protected CefRequestResponse GetEmptyResponse()
        {
            return cefRequestResponseFactory.CreateEmptyResponse();
        }

        protected CefRequestResponse GetEmptyJsonResponse()
        {
            return cefRequestResponseFactory.CreateEmptyJsonResponse();
        }

        /// <summary>
        /// The URL's query parameters, decoded ('+' as space); a name given twice keeps its last value.
        /// </summary>
        protected Dictionary<string, string> GetQueryValues(string url)
        {
            // The default comparer is case-sensitive, so "Id" and "id" are separate keys.
            var values = new Dictionary<string, string>();
            // A null URL, like one without '?', gives -1 and so an empty dictionary.
            var queryStart = url?.IndexOf('?') ?? -1;
            if (queryStart < 0)
            {
                return values;
            }

            // The fragment is cut off first: "a?x=1&y=a+b#top" leaves "x=1&y=a+b", which gives x →
            // "1" and y → "a b".
            var query = url.Substring(queryStart + 1).Split('#')[0];
            foreach (var pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var separator = pair.IndexOf('=');
                // A pair without '=' such as "flag" gets an empty value, and "=v" gives the empty
                // name.
                var name = separator < 0 ? pair : pair.Substring(0, separator);
                var value = separator < 0 ? string.Empty : pair.Substring(separator + 1);
                values[Decode(name)] = Decode(value);
            }

            return values;
        }

        /// <summary>
        /// The request body's byte elements as UTF-8 text; empty when there is no body.
        /// </summary>
        protected string GetPostDataContentAsString(CefPostData postData)
        {
            var elements = postData?.GetElements();
            if (elements == null)
            {
                return string.Empty;
            }

            // Non-byte elements such as files are skipped. The byte elements are joined in order
            // before decoding, so a multibyte character split across two elements still decodes
            // intact.
            var bytes = elements.Where(element => element.ElementType == CefPostDataElementType.Bytes)
                .SelectMany(element => element.GetBytes())
                .ToArray();
            return Encoding.UTF8.GetString(bytes);
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// The first mapping (in order) that matches the URL, or null.
        /// </summary>
        private UrlMappingBase FindUrlMapping(string url)
        {
            // This runs for each check and each answer. Where patterns overlap, the subclass's
            // order decides which mapping wins.
            return urlMappings.Value.FirstOrDefault(mapping => mapping.IsMatch(url));
        }

        private static string Decode(string text)
        {
            // '+' is replaced before unescaping, so an encoded "%2B" still comes out as a literal
            // plus.
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }
    }
}
