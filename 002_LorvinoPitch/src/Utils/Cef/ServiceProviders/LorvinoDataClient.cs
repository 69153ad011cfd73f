/*
 * Creates a new Lorvino for the editor, preferring a remote copy and falling back to the local
 * store. CreateLorvino asks the service for a public remote Lorvino. On success it copies the
 * server identity into the inherited LorvinoDescriptor. Both paths then set title, description and
 * schema version, save the descriptor, switch the filter to show it and return its metadata.
 */
using System;
using System.Threading.Tasks;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.Lorvino;
using Lorvino.Pitch.Utils.Cef.Generated;
using Lorvino.Pitch.Utils.Interfaces;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Lorvino;

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
  public class LorvinoDataClient : EditorServiceProviderBase, ILorvinoDataClient
  {
    private readonly ILorvinoService lorvinoService;
    private readonly IPitchLorvinoFilterProvider lorvinoFilterProvider;
    private readonly IPitchLorvinoStore lorvinoStore;

    public LorvinoDataClient(
      ILorvinoService lorvinoService,
      IPitchLorvinoFilterProvider lorvinoFilterProvider,
      IPitchLorvinoStore lorvinoStore)
    {
      this.lorvinoService = lorvinoService;
      this.lorvinoFilterProvider = lorvinoFilterProvider;
      this.lorvinoStore = lorvinoStore;
    }

    public async Task<LorvinoMetadata> CreateLorvino(string title, string description, string schemaVersion)
    {
      // Only the title and schema version go to the server; the description stays on the local
      // descriptor. Only a null result triggers the local fallback, and an exception from this
      // call propagates to the caller.
      RemoteLorvinoV4 newRemoteLorvino = await
        lorvinoService.CreateRemoteLorvinoAsync(
          schemaVersion, DesktopPrivacyLevel.Public, title: title);

      if (newRemoteLorvino == null)
      {
        return await CreateLorvinoInLocalStore(title, description, schemaVersion);
      }

      LorvinoDescriptor.Oid = newRemoteLorvino.Oid;
      LorvinoDescriptor.IsLorvinoDescriptorDownloadedFromServer = true;
      // If PreviewUrls is null, ThumbnailUrl becomes null.
      LorvinoDescriptor.ThumbnailUrl = newRemoteLorvino.PreviewUrls?.LargerOverview;
      LorvinoDescriptor.PrivacyLevel = newRemoteLorvino.GetPrivacyLevel();
      // The new remote Lorvino starts with SyncedVersion zero.
      LorvinoDescriptor.SyncedVersion = 0;

      LorvinoDescriptor.Title = title;
      LorvinoDescriptor.Description = description;
      LorvinoDescriptor.SchemaVersion = schemaVersion;

      // Every field is set before this save, so the stored descriptor includes the server values.
      await lorvinoStore.SaveLorvinoDescriptorAsync(LorvinoDescriptor);
      lorvinoFilterProvider.ChangeFilterToShowLorvino(LorvinoDescriptor);

      return LorvinoDescriptor.ToLorvinoMetadata();
    }

    /// <summary>
    /// Oid, privacy, thumbnail and sync fields are left untouched here, so the descriptor keeps
    /// whatever values it already had.
    /// </summary>
    public async Task<LorvinoMetadata> CreateLorvinoInLocalStore(string title, string description, string schemaVersion)
    {
      LorvinoDescriptor.Title = title;
      LorvinoDescriptor.Description = description;
      LorvinoDescriptor.SchemaVersion = schemaVersion;

      await lorvinoStore.SaveLorvinoDescriptorAsync(LorvinoDescriptor);
      lorvinoFilterProvider.ChangeFilterToShowLorvino(LorvinoDescriptor);

      return LorvinoDescriptor.ToLorvinoMetadata();
    }
  }
}
