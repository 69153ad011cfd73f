/*
 * Wraps the backend's presentation collection at api/lorvinos: create, list, delete, rename and
 * change privacy. Each call builds an authenticated request through the factory and sends it with
 * TrySendAsync. A missing response becomes null for reads and false for writes. Rename and privacy
 * changes share PatchAsync, and ToPrivacy maps the desktop privacy level to the backend's word.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Services.Services
{
    public class LorvinoService : ILorvinoService
    {
        private readonly IFluentRequestFactory requestFactory;

        public LorvinoService(IFluentRequestFactory requestFactory)
        {
            this.requestFactory = requestFactory;
        }

        public async Task<RemoteLorvinoV4> CreateRemoteLorvinoAsync(string schemaVersion, DesktopPrivacyLevel privacyLevel,
            CancellationToken cancellationToken = default(CancellationToken), string title = null)
        {
            var response = await requestFactory.Create(HttpMethod.Post, "api/lorvinos")
                .WithAuth()
                .WithJson(new { SchemaVersion = schemaVersion, Privacy = ToPrivacy(privacyLevel), Title = title })
                .TrySendAsync(cancellationToken);
            // The result is null when no response arrived; otherwise it is whatever ReadJson makes
            // of the body.
            return response?.ReadJson<RemoteLorvinoV4>();
        }

        public async Task<bool> DeleteRemoteLorvinoAsync(Oid oid)
        {
            // An invalid oid sends no request and reports success, so callers treat it as already
            // gone.
            if (!oid.IsValid())
            {
                return true;
            }

            var response = await requestFactory.Create(HttpMethod.Delete, "api/lorvinos/" + LorvinoPath.Escape(oid)).WithAuth().TrySendAsync();
            // The result is true only for a response that arrived and succeeded; the == true
            // comparison turns a null into false.
            return response?.IsSuccess == true;
        }

        public async Task<RemoteLorvinoInFolder[]> GetRemoteLorvinosAsync()
        {
            var response = await requestFactory.Create(HttpMethod.Get, "api/lorvinos").WithAuth().TrySendAsync();
            return response?.ReadJson<RemoteLorvinoInFolder[]>();
        }

        public Task<bool> RenameRemoteLorvinoAsync(Oid oid, string title)
        {
            return PatchAsync(oid, new { Title = title });
        }

        public Task<bool> ChangePrivacyAsync(Oid oid, DesktopPrivacyLevel privacyLevel)
        {
            return PatchAsync(oid, new { Privacy = ToPrivacy(privacyLevel) });
        }

        private async Task<bool> PatchAsync(Oid oid, object changes)
        {
            // Only the given fields are sent, for example { Title = "Q3" } for a rename, so the
            // request names just those changes.
            var response = await requestFactory.Create(new HttpMethod("PATCH"), "api/lorvinos/" + LorvinoPath.Escape(oid))
                .WithAuth()
                .WithJson(changes)
                .TrySendAsync();
            return response?.IsSuccess == true;
        }

        /// <summary>
        /// The backend's name of a level; null (the backend's default) for one it does not know.
        /// </summary>
        private static string ToPrivacy(DesktopPrivacyLevel privacyLevel)
        {
            // OnlyLorvinoOwner maps to "private". Any other value not listed falls to default and
            // returns null.
            switch (privacyLevel)
            {
                case DesktopPrivacyLevel.OnlyLorvinoOwner:
                    return "private";
                case DesktopPrivacyLevel.Public:
                    return "public";
                case DesktopPrivacyLevel.Discoverable:
                    return "discoverable";
                default:
                    return null;
            }
        }
    }
}
