/*
 * Lists, adds and removes the collaborators of a presentation under
 * api/lorvinos/{oid}/collaborators. The three add methods differ only in the role string they hand
 * to AddAsync, which posts the email and role. Removal addresses the collaborator by the escaped
 * email in the path.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models.Share;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Services.Services
{
    /// <summary>
    /// A presentation's collaborators; adding one sends the role ("editor", "commenter" or
    /// "viewer") the backend gives the user.
    /// </summary>
    public class PitchShareService : IPitchShareService
    {
        private readonly IFluentRequestFactory requestFactory;

        public PitchShareService(IFluentRequestFactory requestFactory)
        {
            this.requestFactory = requestFactory;
        }

        public async Task<PitchLorvinoCollaborator[]> GetCollaboratorsAsync(Oid oid)
        {
            var response = await requestFactory.Create(HttpMethod.Get, LorvinoPath.Of(oid, "collaborators")).WithAuth().TrySendAsync();
            // The result is null when no response arrived; otherwise it is whatever ReadJson makes
            // of the body.
            return response?.ReadJson<PitchLorvinoCollaborator[]>();
        }

        public Task<AddPitchLorvinoCollaboratorResult> AddCollaboratorAsync(Oid oid, string email)
        {
            // Adding a collaborator means giving the editor role.
            return AddAsync(oid, email, "editor");
        }

        public Task<AddPitchLorvinoCollaboratorResult> AddCommenterAsync(Oid oid, string email)
        {
            return AddAsync(oid, email, "commenter");
        }

        public Task<AddPitchLorvinoCollaboratorResult> AddViewerAsync(Oid oid, string email)
        {
            return AddAsync(oid, email, "viewer");
        }

        public async Task<bool> RemoveCollaboratorAsync(Oid oid, string email)
        {
            // The email is escaped into one path segment, so "+" and "@" in an address become %2B
            // and %40. A null email gives an empty segment.
            var response = await requestFactory.Create(HttpMethod.Delete, LorvinoPath.Of(oid, "collaborators/" + Uri.EscapeDataString(email ?? string.Empty)))
                .WithAuth()
                .TrySendAsync();
            return response?.IsSuccess == true;
        }

        /// <summary>
        /// The backend's answer; UnknownError when it gave none.
        /// </summary>
        private async Task<AddPitchLorvinoCollaboratorResult> AddAsync(Oid oid, string email, string role)
        {
            var response = await requestFactory.Create(HttpMethod.Post, LorvinoPath.Of(oid, "collaborators"))
                .WithAuth()
                .WithJson(new { Email = email, Role = role })
                .TrySendAsync();
            // Callers always get a result object. With no response, or a body that parses to null,
            // UnknownError stands in, so callers can switch on Result without a null check.
            return response?.ReadJson<AddPitchLorvinoCollaboratorResult>()
                   ?? new AddPitchLorvinoCollaboratorResult { Result = AddPitchLorvinoCollaboratorResultType.UnknownError };
        }
    }
}
