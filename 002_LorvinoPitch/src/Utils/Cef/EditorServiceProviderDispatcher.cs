/*
 * Routes browser requests under the desktop service URL to methods on a per-hub editor service
 * provider, calls them by reflection and turns their results into CEF responses.
 * DispatchRequestAsync takes the hub id and method name from the URL and finds the provider and a
 * public method matching the name case-insensitively. It builds the arguments from the query
 * string for GET requests and from the JSON body otherwise, awaits the call, and serializes the
 * result with the first matching entry of an ordered serializer list. File dialog requests raised
 * by providers are forwarded into one subject that outside observers subscribe to. Until
 * SetLorvinoViewModel is called, providers receive a null view model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reactive.Subjects;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using JalleRio.Windows.Common.Extensions;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Desktop.Utils;
using JalleRio.Windows.Desktop.Utils.CEF;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
using JalleRio.Windows.Services.Services;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Cef.Interfaces;
using Lorvino.Pitch.Utils.Interfaces;
using Xilium.CefGlue;

namespace Lorvino.Pitch.Utils.Cef
{
    public class EditorServiceProviderDispatcher : BaseResourceLoaderWithUrlMapping, IEditorServiceProviderDispatcher
    {
        public const string DesktopInterfaceUrl = "https://js-desktop-service/";

        private static readonly string DesktopInterfaceRegex =
            "^" + Regex.Escape(DesktopInterfaceUrl) + @"([^\/]+)\/([^\/]+)\/?(.*)$";

        private readonly ISerializationHelper serializationHelper;
        private readonly IEditorSessionServiceProvider editorSessionServiceProvider;
        private readonly IFileManager fileManager;
        private readonly IUserStoragePathProvider userStoragePathProvider;

        /// <summary>
        /// Here are serializers which ones should be put first. Note: if you put String serializer first all 
        /// reference value type values will be serialized with the invariant string serializer (.ToString()).
        /// </summary>
        private readonly List<EditorServiceCallResultSerializer> editorServiceCallResultSerializers;

        /// <summary>
        /// One subject that merges the FileDialogRequested streams of every provider seen so far;
        /// it is completed in Dispose.
        /// </summary>
        private readonly Subject<FileDialogInformation> fileDialogObserver;
        /// <summary>
        /// Keyed by provider so that each provider's stream is subscribed at most once; the stored
        /// subscriptions are disposed together with the dispatcher.
        /// </summary>
        private readonly Dictionary<IEditorServiceProviderBase, IDisposable> subscribedFileDialogRequests;

        /// <summary>
        /// Copied onto the provider on every dispatch.
        /// </summary>
        private IPitchEditorViewModel editorViewModel;

        public EditorServiceProviderDispatcher(ICefRequestResponseFactory cefRequestResponseFactory,
            ISerializationHelper serializationHelper,
            IEditorSessionServiceProvider editorSessionServiceProvider,
            IFileManager fileManager,
            IUserStoragePathProvider userStoragePathProvider)
            : base(cefRequestResponseFactory)
        {
            this.serializationHelper = serializationHelper;
            this.editorSessionServiceProvider = editorSessionServiceProvider;
            this.fileManager = fileManager;
            this.userStoragePathProvider = userStoragePathProvider;
            this.fileDialogObserver = new Subject<FileDialogInformation>();
            this.subscribedFileDialogRequests = new Dictionary<IEditorServiceProviderBase, IDisposable>();

            // Order matters because CreateCefRequestResponse uses the first serializer whose
            // predicate accepts the runtime type. The last entry, for classes and value types,
            // would also accept strings, enums and arrays, so the narrower entries must come
            // before it.
            this.editorServiceCallResultSerializers = new List<EditorServiceCallResultSerializer>
            {
                new EditorServiceCallResultSerializer(
                    type => type == typeof(ResponseWithStatusCode),
                    result =>
                    {
                        var response = (ResponseWithStatusCode) result;
                        return new CefRequestResponse(new CefRequestResponseDetails
                        {
                            StatusCode = response.StatusCode,
                            MimeType = response.ContentType
                        }, response.Response);
                    }),
                new EditorServiceCallResultSerializer(
                    type => type == typeof(CustomFileResult),
                    result =>
                    {
                        var customFileResult = (CustomFileResult) result;

                        // Only when both path and data are set does the response carry the path
                        // and mime headers; otherwise the data, possibly null, goes out with
                        // status 500.
                        if (customFileResult.Path != null && customFileResult.Data != null)
                        {
                            CefRequestResponseDetails details = new CefRequestResponseDetails
                            {
                                StatusCode = customFileResult.Data != null ? HttpStatusCode.OK : HttpStatusCode.InternalServerError
                            };

                            var extension = Path.GetExtension(customFileResult.Path);

                            var response = customFileResult.Data.ToResponse(details);
                            // base64 encoded so cef doesn't get confused
                            var pathEncoded = customFileResult.Path.GetBase64StringFromUtf8EncodedString();
                            response.Headers.Add("X-Lorvino-Filepath-BaseSixtyFour-Encoded", pathEncoded);
                            // The mime type is derived from the file path, not from the data.
                            response.Headers.Add("X-Lorvino-Mimetype", MimeMappings.GetMimeType(customFileResult.Path));

                            return response;
                        }
                        
                        CefRequestResponseDetails errorDetails = new CefRequestResponseDetails { StatusCode = HttpStatusCode.InternalServerError };
                        return customFileResult.Data.ToResponse(errorDetails);
                    }),
                new EditorServiceCallResultSerializer(type => type.IsPrimitive,
                    result =>
                    {
                        // Of the primitive types only bool is handled, written as "true" or
                        // "false"; an int or double result throws ArgumentException here.
                        if (result is bool)
                        {
                            if ((bool) result)
                            {
                                return "true".ToResponse();
                            }

                            return "false".ToResponse();
                        }

                        throw new ArgumentException($"Specifiy how you want to serialize {result.GetType()}");
                    }),
                new EditorServiceCallResultSerializer(type => type.IsEnum,
                    result => Convert.ToInt32(result).ToString().ToResponse()),
                new EditorServiceCallResultSerializer(type => type.IsArray && type.GetElementType().IsPrimitive,
                    result =>
                    {
                        // Primitive arrays other than byte[] are rejected; byte[] is returned as
                        // the raw body.
                        if (result.GetType().GetElementType() != typeof(byte))
                        {
                            throw new ArgumentException("Only byte arrays supported for primitve array types");
                        }

                        return (result as byte[]).ToResponse();
                    }),
                new EditorServiceCallResultSerializer(type => type == typeof(string),
                    result => (result as string).ToResponse()),
                new EditorServiceCallResultSerializer(type => type.IsClass || type.IsValueType,
                    result => result.ToJsonResponse(serializationHelper)),
            };
        }

        public void SetLorvinoViewModel(IPitchEditorViewModel editorViewModel)
            => this.editorViewModel = editorViewModel;

        protected override UrlMappingBase[] CreateOrderedUrlMappings()
        {
            return new UrlMappingBase[]
            {
                new RegexUrlTaskMapping(DesktopInterfaceRegex, this.DispatchRequestAsync),
            };
        }

        /// <summary>
        /// Returns an empty JSON response when the hub id matches no provider, and an empty
        /// response when the method is unknown or its arguments cannot be bound.
        /// </summary>
        private async Task<CefRequestResponse> DispatchRequestAsync(CefRequest cefRequest, string[] matchedGroups)
        {
            var hubId = matchedGroups[0];
            var methodName = matchedGroups[1];
            
            var serviceProvider = this.editorSessionServiceProvider.GetServiceProvider(hubId);
            if (serviceProvider is null)
            {
                return GetEmptyJsonResponse();
            }

            // A provider whose FileDialogRequested is null is not recorded, so it is checked again
            // on its next request.
            if (!subscribedFileDialogRequests.ContainsKey(serviceProvider) && serviceProvider.FileDialogRequested != null)
            {
                subscribedFileDialogRequests[serviceProvider] = serviceProvider.FileDialogRequested.Subscribe(fileDialogInfo =>
                {
                    this.fileDialogObserver.OnNext(fileDialogInfo);
                });
            }

            // Assigned on every call so the provider always sees the current descriptor and view
            // model.
            serviceProvider.LorvinoDescriptor = LorvinoDescriptor;
            serviceProvider.EditorViewModel = editorViewModel;
            
            // Overloads are not told apart: the first public method whose name matches, ignoring
            // case, is used.
            var methodInfo = GetMethodInfo(serviceProvider, methodName);
            if (methodInfo == null)
            {
                return GetEmptyResponse();
            }
            
            var parametersForInvocation = GetParametersForInvocation(methodInfo, cefRequest);
            if (parametersForInvocation == null)
            {
                return GetEmptyResponse();
            }
            
            /* We handle the two return type as if it were an async call. If users call the api meaning if the Javascript 
             * side awaits the result of the CEF Dispatch method, it will do an async dispatch in the native side.
             * But in the other cases if is not async call like from the native api or from htmls inline javascripts it will
             * block the native side returning the javascript side might get invoked on the ui thread making editor blocked.
            */
            if (methodInfo.ReturnType.IsGenericType)
            {
                // A generic return type such as Task<T> is awaited through dynamic to get the T
                // value, which is then serialized.
                var result = await (dynamic) (methodInfo.Invoke(serviceProvider, parametersForInvocation));
                return CreateCefRequestResponse(result);
            }
            else
            {
                // A non-generic return such as a plain Task is awaited only for completion, and
                // the response is empty.
                await (dynamic) methodInfo.Invoke(serviceProvider, parametersForInvocation);
                return GetEmptyResponse();
            } 
        }

        private static MethodInfo GetMethodInfo(IEditorServiceProviderBase serviceProvider, string methodName)
        {
            return serviceProvider.GetType().GetMethods()
                .FirstOrDefault(info => string.Equals(info.Name, methodName, StringComparison.OrdinalIgnoreCase));
        }

        private object[] GetParametersForInvocation(MethodInfo methodInfo, CefRequest cefRequest)
        {
            // Result slots follow the method's declared parameter order.
            var methodParameters = methodInfo.GetParameters();
            var returnValues = new object[methodParameters.Length];

            var cefRequestParameters = GetParams(methodParameters, cefRequest);
            // Binding fails if parsing failed while the method takes parameters, or if the number
            // of bound values differs from the parameter count. For example, Save(string name, int
            // count) called with only name, where count has no default, gives 1 value against 2
            // parameters and returns null.
            if (cefRequestParameters == null && methodParameters.Length > 0 ||
                cefRequestParameters != null && cefRequestParameters.Count != methodParameters.Length)
            {
                return null;
            }

            // Each value is fetched by parameter name. For a method with no parameters and a null
            // dictionary, the loop never runs and an empty array is returned.
            var i = 0;
            foreach (var methodInfoParamInfo in methodParameters)
            {
                returnValues[i++] = cefRequestParameters[methodInfoParamInfo.Name];
            }

            return returnValues;
        }

        public virtual CefRequestResponse CreateCefRequestResponse(object result)
        {
            // A null result, including a completed Task<T> whose value is null, gives an empty
            // response.
            if (result == null)
            {
                return GetEmptyResponse();
            }

            // Each serializer is tested against the runtime type of the result, not the method's
            // declared return type.
            return editorServiceCallResultSerializers
                .First(p => p.IsSupported(result.GetType()))
                .Serialize(result);
        }

        public virtual Dictionary<string, object> GetParams(ParameterInfo[] parameterInfos, CefRequest cefRequest)
        {
            // Any exception thrown while reading the query or parsing the body is turned into
            // null, which GetParametersForInvocation treats as a binding failure when the method
            // takes parameters.
            try
            {
                var parameters = cefRequest.IsGetRequest()
                    ? BoxfishToNativeValueHelper.GetValuesFrom(parameterInfos, GetQueryValues(cefRequest.Url), serializationHelper)
                    : BoxfishToNativeValueHelper.GetValuesFrom(parameterInfos, GetJsonValues(cefRequest));

                // Parameters with neither a value from the script side nor a native default are
                // dropped. That shortens the dictionary, which makes the count check in
                // GetParametersForInvocation reject the call.
                return parameters.Where(parameter => parameter.HasBoxfishSideValue || parameter.IsNativeMethodParameterWithDefaultValue)
                    .ToDictionary(param => param.Name, param => param.NativeValue);
            }
            catch
            {
                return null;
            }
        }

        public virtual JToken GetJsonValues(CefRequest cefRequest)
        {
            // The whole post body must be a single JSON document; malformed JSON throws and is
            // caught in GetParams.
            return JToken.Parse(GetPostDataContentAsString(cefRequest.PostData));
        }
        
        public IDisposable Subscribe(IObserver<FileDialogInformation> observer)
        {
            // Observers get every file dialog request forwarded from providers that have been
            // dispatched to since they subscribed.
            return this.fileDialogObserver.Subscribe(observer);
        }

        public override void Dispose()
        {
            // Observers are told the stream is complete before the provider subscriptions are
            // disposed and the base resources released.
            this.fileDialogObserver.OnCompleted();

            foreach (IDisposable subscription in subscribedFileDialogRequests.Values)
            {
                subscription.Dispose();
            }

            subscribedFileDialogRequests.Clear();

            base.Dispose();
        }
    }
}
