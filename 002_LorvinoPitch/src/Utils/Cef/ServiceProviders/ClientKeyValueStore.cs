/*
 * Keeps string key-value pairs for the editor in a concurrent dictionary, loaded from a JSON file
 * in the user's content folder and rewritten whole on every set. The constructor loads it once and
 * then follows the authentication stream: sign-out drops the dictionary, and sign-in loads it
 * again. Gets read only memory. A set updates memory, then serializes the whole dictionary to the
 * file under a one-slot semaphore.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using JalleRio.Windows.Common.Core.Interfaces;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Models;
using Lorvino.Pitch.Utils.Cef.Generated;
using Lorvino.Pitch.Utils.Helper;
using System.IO;


namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
    public class ClientKeyValueStore : EditorServiceProviderBase, IClientKeyValueStore
    {
        private const string LocalStorageFileName = "localstorage.json";
        private readonly IFileManager fileManager;
        private readonly IUserSettingsService userSettingsService;
        private readonly ISerializationHelper serializationHelper;
        private readonly IUserStoragePathProvider userStoragePathProvider;
        private readonly IUserAuthenticator userAuthenticator;
        /// <summary>
        /// Null after sign-out until the next sign-in, or when the first load throws.
        /// </summary>
        private ConcurrentDictionary<string, string> localStorage;

        /// <summary>
        /// The dictionary itself handles concurrent access; this keeps the file writes one at a
        /// time, so the last write holds every entry.
        /// </summary>
        private readonly SemaphoreSlim lockobject = new SemaphoreSlim(1, 1);

        public ClientKeyValueStore(IFileManager fileManager, IUserSettingsService userSettingsService, ISerializationHelper serializationHelper, IUserStoragePathProvider userStoragePathProvider, IUserAuthenticator userAuthenticator, IApplicationInitializer applicationInitializer)
        {
            this.fileManager = fileManager;
            this.userSettingsService = userSettingsService;
            this.serializationHelper = serializationHelper;
            this.userStoragePathProvider = userStoragePathProvider;
            this.userAuthenticator = userAuthenticator;

            // Loading before subscribing leaves a usable store even before any authentication
            // event arrives.
            Initialize();

            userAuthenticator.AuthenticationResultCachedStream.Subscribe(authenticationResult =>
            {
                if (authenticationResult.AuthenticationEvent == AuthenticationEvent.UserLoggedOut)
                {
                    // After sign-out the store is null until the next sign-in: a get finds nothing,
                    // and a set fails, as there is no signed-in user's folder to write.
                    localStorage = null;
                }

                if (authenticationResult.AuthenticationEvent == AuthenticationEvent.UserAuthenticated)
                {
                    Initialize();
                }
            });
        }

        public Task<string> GetValueFromStore(string key)
        {
            string value = null;
            // A missing key or a null store leaves value null, which gives a completed task with a
            // null result.
            this.localStorage?.TryGetValue(key, out value);
            return value.ToTaskResult();
        }

        public async Task<string> SetValueInStore(string key, string value)
        {
            // Reading the field once means a sign-out that nulls it mid-call does not affect this
            // call, which goes on to write the old dictionary.
            var store = localStorage ?? throw new InvalidOperationException("No key-value store is loaded.");
            // Memory is updated before the semaphore wait, so gets see the new value while the
            // file write is still queued.
            store.AddOrUpdate(key, value, (k, v) => value);
            await lockobject.WaitAsync();
            try
            {
                // Serializes every entry, not just this key: with {a:1} stored, setting b to 2
                // writes {a:1,b:2}.
                var contents = serializationHelper.Serialize(store);

                string path = userStoragePathProvider.GetPrezisContentPath();
                await fileManager.WriteTextFileAsync(path, LocalStorageFileName, contents);
            }
            finally
            {
                lockobject.Release();
            }

            return value;
        }

        public virtual void Initialize()
        {
            try
            {
                string path = userStoragePathProvider.GetPrezisContentPath();
                string localStorageContents = fileManager.ReadTextFile(Path.Combine(path, LocalStorageFileName));
                if (localStorageContents != null)
                {
                    // A null result from deserializing is replaced with an empty dictionary by the
                    // check below.
                    localStorage = serializationHelper.Deserialize<ConcurrentDictionary<string, string>>(localStorageContents);
                }
            }
            catch
            {
                // A file that cannot be read now is not written over: the store stays as it was,
                // and a set fails while none is loaded.
                return;
            }

            // Null contents leave an already loaded dictionary as it is; with none loaded, an
            // empty one is created.
            if (localStorage == null)
            {
                localStorage = new ConcurrentDictionary<string, string>();
            }
        }
    }
}
